/*
 * A Xamarin.Forms grid whose layout and children come from its compiled XAML markup.
 */
using ralsaLio.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryDocumentGrid : Grid
    {
        public HistoryDocumentGrid()
        {
            // Without this call the XAML-declared children are never created.
            InitializeComponent();
        }
    }
}
