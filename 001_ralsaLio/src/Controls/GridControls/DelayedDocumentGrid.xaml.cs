/*
 * Code-behind for a Xamarin.Forms grid whose content is defined in its compiled XAML.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelayedDocumentGrid : Grid
    {
        public DelayedDocumentGrid()
        {
            // Builds the children declared in XAML; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
