/*
 * Code-behind for a Grid list item whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockItemListItem : Grid
    {
        public StockItemListItem()
        {
            #region InitializeComponent

            // Builds the XAML-declared children, which are unusable until this runs.
            InitializeComponent();

            #endregion
        }
    }
}
