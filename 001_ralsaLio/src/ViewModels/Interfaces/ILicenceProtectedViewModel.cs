/*
 * Gives licence-protected view models a busy flag, busy message and navigation service.
 */
using ralsaLio.ViewModels.BaseViewModels;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface ILicenceProtectedViewModel
    {
        bool IsBusy { get; set; }

        string BusyMessage { get; set; }

        INavigationService NavigationService { get; }
    }
}
