/*
 * Code-behind for a XAML-compiled view deriving from DocumentTypeFilterBase; constructing it loads
 * the compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentTypeFilter : DocumentTypeFilterBase
    {
        public DocumentTypeFilter()
        {
            InitializeComponent();
        }
    }
}
