using ralsaLio.Constants;
using ralsaLio.Extensions;
using ralsaLio.Models;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ralsaLio.Views
{
    /// <summary>
    /// Cash Box page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class CashBoxPage : ContentPage, IClearInstance
    {
    }
}
