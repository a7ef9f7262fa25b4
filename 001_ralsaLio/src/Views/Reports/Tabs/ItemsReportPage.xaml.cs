/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.ViewModels.Reports.Tabs;
using ralsaLio.Models;

namespace ralsaLio.Views.Reports.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsReportPage : ContentPage
    {
        public ItemsReportPage()
        {
            // Builds the controls defined in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
