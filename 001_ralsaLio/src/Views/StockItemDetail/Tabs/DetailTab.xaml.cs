/*
 * A Xamarin.Forms content page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.StockItemDetail.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailTab : ContentPage
    {
        public DetailTab()
        {
            // Builds the controls declared in XAML, which are unavailable before this call.
            InitializeComponent();
        }
    }
}
