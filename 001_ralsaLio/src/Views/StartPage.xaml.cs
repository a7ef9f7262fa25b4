/*
 * Xamarin.Forms content page whose XAML is compiled at build time and carries
 * IocRegisterNavigation.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        public StartPage()
        {
            // Builds the page from its XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
