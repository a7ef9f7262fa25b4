/*
 * Code-behind for a content page whose XAML is compiled at build time; it only loads that markup.
 */
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Reports.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentMethodsReportPage : ContentPage
    {
        public PaymentMethodsReportPage()
        {
            // Builds the controls declared in XAML, so it must run before any of them is used.
            InitializeComponent();
        }
    }
}
