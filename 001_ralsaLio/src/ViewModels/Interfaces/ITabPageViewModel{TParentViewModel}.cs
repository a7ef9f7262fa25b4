/*
 * Tab page view models expose a settable parent, limited to view models derived from
 * ViewModelWithBusyFlagSupportBase.
 */
using ralsaLio.ViewModels.BaseViewModels;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Interfaces
{
    interface ITabPageViewModel<TParentViewModel>
        where TParentViewModel : ViewModelWithBusyFlagSupportBase
    {
        TParentViewModel ParentViewModel { get; set; }
    }
}
