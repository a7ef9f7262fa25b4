/*
 * A Xamarin.Forms page whose layout comes from XAML compiled at build time, tagged with
 * IocRegisterNavigation.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class SynchronizationResultPage : ContentPage
    {
        public SynchronizationResultPage()
        {
            // Builds the XAML-defined content, so named elements can only be used after this call.
            InitializeComponent();
        }
    }
}
