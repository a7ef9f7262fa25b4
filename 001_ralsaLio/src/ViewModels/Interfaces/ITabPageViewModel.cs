/*
 * Internal contract linking a tab page view model to its parent view model.
 */
using ralsaLio.ViewModels.BaseViewModels;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Interfaces
{
    internal interface ITabPageViewModel
    {
        ViewModelWithBusyFlagSupportBase ParentViewModel { get; set; }
    }
}
