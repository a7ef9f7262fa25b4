/*
 * Base for a tab view model that keeps the parent page view model it was built with, exposed as
 * ParentViewModel.
 */
namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class ReadOnlyTabPageViewModelBase<TParentViewModel> : ViewModelWithBusyFlagSupportBase
        where TParentViewModel : ReadOnlyPageWithTabsViewModelBase<ViewModelWithBusyFlagSupportBase>
    {
        public TParentViewModel ParentViewModel { get; }

        protected ReadOnlyTabPageViewModelBase(TParentViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }
    }
}
