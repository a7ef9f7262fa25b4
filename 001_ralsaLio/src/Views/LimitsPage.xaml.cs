/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class LimitsPage : ContentPage
    {
        public LimitsPage()
        {
            // Creates the controls declared in XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
