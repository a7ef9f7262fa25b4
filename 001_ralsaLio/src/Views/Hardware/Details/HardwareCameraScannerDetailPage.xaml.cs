/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML, with no further
 * code-behind logic.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Details
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardwareCameraScannerDetailPage : ContentPage
    {
        public HardwareCameraScannerDetailPage()
        {
            // Builds this page's controls from the compiled XAML.
            InitializeComponent();
        }
    }
}
