/*
 * Code-behind for a send-message page derived from SendMessagePageBase, with its XAML compiled at
 * build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using Prism.Mvvm;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;

namespace ralsaLio.Views.SendMessage
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceBoxPage : SendMessagePageBase
    {
        public ServiceBoxPage()
        {
            // Loads the layout declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
