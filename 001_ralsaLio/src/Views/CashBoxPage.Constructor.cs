/*
 * Builds a Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class CashBoxPage : ContentPage, IClearInstance
    {
        public CashBoxPage()
        {
            // Named controls from the XAML stay null until this call assigns them.
            InitializeComponent();
        }
    }
}
