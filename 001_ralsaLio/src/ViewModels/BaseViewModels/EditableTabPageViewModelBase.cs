/*
 * Base for a tab's view model that keeps a reference to its owning tabbed parent view model, given
 * at construction.
 */
using Prism.Navigation;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class EditableTabPageViewModelBase<TParentViewModel> : EditableViewModelBase 
        where TParentViewModel : EditablePageWithTabsViewModelBase<EditableViewModelBase>
    {
        public TParentViewModel ParentViewModel { get;  }

        protected EditableTabPageViewModelBase(TParentViewModel parentViewModel) => ParentViewModel = parentViewModel;
    }
}
