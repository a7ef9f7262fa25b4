/*
 * Supplies the help page with its navigation service and a link command provider. The provider is
 * resolved from the container on first access and then cached in the backing field.
 */
using ralsaLio.Providers;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using Prism.Mvvm;
using Prism.Navigation;

namespace ralsaLio.ViewModels
{
    public class HelpPageViewModel : BindableBase, IViewModelWithNavigationService
    {
        #region Properties

        public INavigationService NavigationService { get; }

        private ILinkCommandProvider linkCommandProvider;
        public ILinkCommandProvider LinkCommandProvider => linkCommandProvider ?? (linkCommandProvider = ContainerProvider.Resolve<ILinkCommandProvider>());

        #endregion Properties

        public HelpPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }
    }
}
