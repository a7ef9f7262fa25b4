/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockItemsListPage : ContentPage {
        public StockItemsListPage() {
            InitializeComponent();
        }
    }
}
