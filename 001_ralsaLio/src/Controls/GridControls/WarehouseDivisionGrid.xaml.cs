/*
 * A Xamarin.Forms grid whose content comes entirely from its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarehouseDivisionGrid : Grid
    {
        public WarehouseDivisionGrid()
        {
            // Builds the child views declared in the XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
