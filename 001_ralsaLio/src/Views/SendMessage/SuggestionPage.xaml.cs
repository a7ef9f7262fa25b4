/*
 * Code-behind for another send-message page, shaped like ServiceBoxPage, with its XAML compiled at
 * build time.
 */
using Xamarin.Forms.Xaml;
using ralsaLio.Utils.Attributes;
using Prism.Mvvm;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;

namespace ralsaLio.Views.SendMessage
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuggestionPage : SendMessagePageBase
    {
        public SuggestionPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
