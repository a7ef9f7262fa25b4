/*
 * Abstract base page that sets its title from a resolved service before loading its XAML.
 */
using ralsaLio.Providers;
using ralsaLio.Services;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.InitPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class InitPageBase : ContentPage
    {
        protected InitPageBase()
        {
            // GetType() returns the runtime type here, so a derived page such as InitPage gets a
            // title keyed by its own class name.
            Title = ContainerProvider.Resolve<IPageTitleService>().GetPageTitle(GetType().Name);

            InitializeComponent();
        }
    }
}
