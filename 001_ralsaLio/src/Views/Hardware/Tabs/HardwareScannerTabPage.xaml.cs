/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardwareScannerTabPage : ContentPage
    {
        public HardwareScannerTabPage()
        {
            // Builds the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
