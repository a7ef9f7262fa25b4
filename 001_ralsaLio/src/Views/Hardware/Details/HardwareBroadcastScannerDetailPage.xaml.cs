/*
 * Xamarin.Forms content page whose entire UI comes from its compiled XAML, tagged with
 * IocRegisterNavigation.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class HardwareBroadcastScannerDetailPage : ContentPage
    {
        public HardwareBroadcastScannerDetailPage()
        {
            // Builds the XAML-defined controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
