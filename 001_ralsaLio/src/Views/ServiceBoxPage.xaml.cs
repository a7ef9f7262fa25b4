/*
 * Content page whose whole layout is declared in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceBoxPage : ContentPage
    {
        public ServiceBoxPage()
        {
            InitializeComponent();
        }
    }
}
