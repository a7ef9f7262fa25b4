using ralsaLio.ViewModels;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Models.Documents.SaleVoucher;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ralsaLio.Models.Documents;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class CashBoxPage : ContentPage, IClearInstance
    {
    }
}
