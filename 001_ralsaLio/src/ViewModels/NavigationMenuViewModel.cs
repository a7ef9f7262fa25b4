/*
 * Gives the navigation menu its navigation service and carries no other state.
 */
using System.Threading.Tasks;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Prism.Navigation;

namespace ralsaLio.ViewModels
{
    public class NavigationMenuViewModel : ViewModelBase, IViewModelWithNavigationService
    {
        #region Properties
        public INavigationService NavigationService { get; }
        #endregion Properties

        public NavigationMenuViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// There is nothing to load, so initialization returns a completed task at once.
        /// </summary>
        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }
    }
}
