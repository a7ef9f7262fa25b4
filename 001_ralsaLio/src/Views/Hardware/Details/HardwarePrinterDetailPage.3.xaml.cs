using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Details
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardwarePrinterDetailPage : ContentPage
    {
    }
}
