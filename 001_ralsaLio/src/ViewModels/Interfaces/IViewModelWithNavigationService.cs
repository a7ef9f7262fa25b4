/*
 * Exposes a view model's Prism navigation service.
 */
using Prism.Navigation;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface IViewModelWithNavigationService
    {
        INavigationService NavigationService { get; }
    }
}
