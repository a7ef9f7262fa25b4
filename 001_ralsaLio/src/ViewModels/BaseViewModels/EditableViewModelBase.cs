/*
 * Base for editable view models that supplies save and cancel commands, dirty-flag hooks, and
 * discard-changes handling for the back button and app-close requests. Subclasses implement
 * ExecuteSaveViewModelState and may override RestoreViewModelState, which runs only after the user
 * confirms the discard dialog. The save command is enabled only while the view model is not busy.
 */
using System.Threading.Tasks;
using ralsaLio.Services;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class EditableViewModelBase : 
        ViewModelWithBusyFlagSupportBase, 
        IDirtyFlagSupport,
        IConfirmNavigationAsync
    {
        private DelegateCommand saveViewModelStateCommand;
        private DelegateCommand cancelEditCommand;


        /// <summary>
        /// By default the form counts as dirty exactly while IsBusy is true. The tabbed base
        /// extends this with its tabs' flags.
        /// </summary>
        public virtual bool IsFormDirty => IsBusy;

        public virtual string ExistingChangesWarning => Resources.Strings.NonSavedChanges;

        #region AbstractMethods

        public abstract Task ExecuteSaveViewModelState();

        #endregion

        #region Commands

        /// <summary>
        /// Created on first read and reused afterwards. ObservesProperty makes the command re-query
        /// CanExecuteSaveViewModelState whenever IsBusy is raised, so a save cannot be started
        /// while the view model is busy.
        /// </summary>
        public DelegateCommand SaveViewModelStateCommand => saveViewModelStateCommand ?? (saveViewModelStateCommand
                = new DelegateCommand(async () => await ExecuteSaveViewModelState(),
                    CanExecuteSaveViewModelState).ObservesProperty(() => IsBusy));

        public DelegateCommand CancelEditCommand => cancelEditCommand ?? (cancelEditCommand
            = new DelegateCommand(async () => await ExecuteCancelEdit(), CanExecuteCancelEdit));

        protected virtual bool CanExecuteCancelEdit() => true;

        protected virtual Task ExecuteCancelEdit() => Task.CompletedTask;

        protected virtual bool CanExecuteSaveViewModelState() => !IsBusy;

        #endregion

        #region IDirtyFlagSupport

        public virtual Task<bool> IsExitAllowedCheck() => Task.FromResult(true);

        public virtual Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult) => Task.CompletedTask;

        #endregion

        #region BackButtonBehavior

        /// <summary>
        /// Nothing awaits this method. Cancelling the dialog leaves state untouched, and OK runs
        /// RestoreViewModelState.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            var confirmed = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                Resources.Strings.DiscardChanges,
                ExistingChangesWarning,
                Resources.Strings.Ok,
                Resources.Strings.Cancel);

            if (!confirmed)
            {
                return;
            }

            await RestoreViewModelState();
        }

        public virtual Task OnMenuClicked() => Task.CompletedTask;

        #endregion
        
        #region IConfirmNavigationAsync

        /// <summary>
        /// Shows the same discard dialog as the back button. Confirming restores state, yet the
        /// result is false either way.
        /// </summary>
        public async Task<bool> OnCloseAppRequested()
        {
            if (await DependencyService.Get<IDialogService>().ShowDialogAsync(
                Resources.Strings.DiscardChanges,
                ExistingChangesWarning,
                Resources.Strings.Ok,
                Resources.Strings.Cancel))
            {
                await RestoreViewModelState();
            }

            // Prevent that app is closed
            return false;
        }

        /// <summary>
        /// Hook that reverts edits after a confirmed discard. The default does nothing.
        /// </summary>
        protected virtual Task RestoreViewModelState() => Task.CompletedTask;

        #endregion

        public virtual Task<bool> CanNavigateAsync(INavigationParameters parameters) => Task.FromResult(true);
    }
}
