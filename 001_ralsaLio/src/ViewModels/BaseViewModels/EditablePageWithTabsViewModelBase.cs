/*
 * Base for an editable page view model that owns a list of tab view models and treats them as one
 * form. The tab list is created on demand and filled by the subclass's
 * InitializeTabPageCollection, guarded by IsTabPageCollectionInitialized, whether initialization
 * or navigation reaches it first. Busy and dirty state combine this view model's own flags with
 * its tabs' flags. Saving saves each tab in list order, then the parent's own save hook decides
 * whether the success notification is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Services;
using ralsaLio.ViewModels.Interfaces;
using Prism.Navigation;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class EditablePageWithTabsViewModelBase<TDetailViewModel> :
        EditableViewModelBase,
        IParentViewModel<TDetailViewModel>,
        IViewModelWithNavigationService where TDetailViewModel : EditableViewModelBase 
    {
        /// <summary>
        /// Stays null until TabPageCollection is first read, which creates an empty list.
        /// </summary>
        private List<TDetailViewModel> tabPageCollection;
        /// <summary>
        /// Set once the subclass has filled the tabs, so the two entry points below do not fill the
        /// list twice.
        /// </summary>
        private bool isTabPageCollectionInitialized;

        #region AbstractProperties

        protected abstract string ViewModelSavedMessage { get; }

        #endregion

        #region AbstractMethods

        /// <summary>
        /// Must add the tab view models to TabPageCollection. It is called only while
        /// IsTabPageCollectionInitialized is false.
        /// </summary>
        public abstract void InitializeTabPageCollection();

        #endregion

        #region Properties

        public INavigationService NavigationService { get; }

        public List<TDetailViewModel> TabPageCollection => tabPageCollection
            ?? (tabPageCollection = new List<TDetailViewModel>());

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool IsTabPageCollectionInitialized
        {
            get => isTabPageCollectionInitialized;

            set
            {
                if (isTabPageCollectionInitialized == value)
                {
                    return;
                }

                isTabPageCollectionInitialized = value;

                RaisePropertyChanged();
            }
        }
        IEnumerable<TDetailViewModel> IParentViewModel<TDetailViewModel>.TabPageCollection => TabPageCollection;

        /// <summary>
        /// True if this view model or any tab is busy. An empty tab list adds nothing, because Any
        /// returns false for it.
        /// </summary>
        public override bool IsFormBusy => base.IsFormBusy || TabPageCollection.Any(vm => vm.IsFormBusy);

        public override bool IsFormDirty => base.IsFormDirty || TabPageCollection.Any(vm => vm.IsFormDirty);

        #endregion

        protected EditablePageWithTabsViewModelBase(INavigationService navigationService) => NavigationService = navigationService;

        #region BaseCommandOverrides

        /// <summary>
        /// Awaits each tab's save one after another. If a tab's save throws, the remaining tabs and
        /// the parent save are skipped, but the finally block still clears IsBusy.
        /// </summary>
        public override async Task ExecuteSaveViewModelState()
        {
            IsBusy = true;

            try
            {
                DependencyService.Get<IApplicationService>().DismissKeyboard();

                foreach (TDetailViewModel tabPage in TabPageCollection)
                {
                    await tabPage.ExecuteSaveViewModelState();
                }

                // A false result from the hook ends the save without the saved notification.
                if (!await ProcessParentViewModelSave())
                {
                    return;
                }

                DependencyService.Get<IDialogService>().ShowNotification(ViewModelSavedMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Hook for persisting the parent itself. The default reports success.
        /// </summary>
        protected virtual Task<bool> ProcessParentViewModelSave() => Task.FromResult(true);

        #endregion

        protected override Task ExecuteInitializeViewModel()
        {
            if (!IsTabPageCollectionInitialized)
            {
                InitializeTabPageCollection();
                IsTabPageCollectionInitialized = true;
            }

            return base.ExecuteInitializeViewModel();
        }

        /// <summary>
        /// Uses the same guard as ExecuteInitializeViewModel, so whichever runs first builds the
        /// tabs and the other skips it.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!IsTabPageCollectionInitialized)
            {
                InitializeTabPageCollection();
                IsTabPageCollectionInitialized = true;
            }

            base.OnNavigatedTo(parameters);
        }
    }
}
