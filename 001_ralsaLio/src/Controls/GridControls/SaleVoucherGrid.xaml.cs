/*
 * Code-behind for a Grid whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleVoucherGrid : Grid
    {
        public SaleVoucherGrid()
        {
            // Builds the XAML-declared children into this grid.
            InitializeComponent();
        }
    }
}
