/*
 * Settings tabbed page whose constructor takes its title from the page-title service, and whose
 * view-model association adds a current-page step after the base logic.
 */
using ralsaLio.Controls;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Prism.Mvvm;
using Xamarin.Forms;

namespace ralsaLio.Views.SettingsPage
{
    [IocRegisterNavigation]
	public partial class SettingsPage : TabbedPageWithAutoTabAssociation
	{
		public SettingsPage ()
		{
            Title = ContainerProvider.Resolve<IPageTitleService>().GetPageTitle("SettingsPage");

            InitializeComponent();
            CurrentPage = new Page();
        }

        protected override void AssociateViewModels()
        {
            base.AssociateViewModels();

            // Runs only once the base association has finished.
            SetCurrentPageSupportedViewModel();
        }
    }
}
