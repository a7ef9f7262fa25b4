/*
 * Content page whose title comes from a page-title service resolved from the container, looked up
 * by the page's class name, before its XAML loads.
 */
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class BackupPage : ContentPage
    {
        public BackupPage()
        {
            // An IPageTitleService must already be registered in the container before this page is
            // constructed.
            Title = ContainerProvider.Resolve<IPageTitleService>().GetPageTitle(nameof(BackupPage));
            InitializeComponent();
        }
    }
}
