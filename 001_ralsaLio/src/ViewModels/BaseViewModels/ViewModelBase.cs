/*
 * Base view model that wires Prism navigation and teardown hooks. It exposes lazily created
 * initialize and finalize commands that call overridable async methods. TryExecute runs an action
 * and turns any exception into a log entry and an error dialog.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ralsaLio.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class ViewModelBase : BindableBase, INavigatedAware, IDestructible
    {
        /// <summary>
        /// The command is created on first access and reused; its execute lambda awaits
        /// ExecuteInitializeViewModel.
        /// </summary>
        public DelegateCommand InitializeViewModelCommand => initializeViewModelCommand ?? (initializeViewModelCommand = new DelegateCommand(async () => await ExecuteInitializeViewModel(), CanExecuteInitializeViewModel));

        public DelegateCommand FinalizeViewModelCommand => finalizeViewModelCommand ?? (finalizeViewModelCommand = new DelegateCommand(async () => await ExecuteFinalizeViewModel(), CanExecuteFinalizeViewModel));
        protected virtual bool CanExecuteInitializeViewModel()
        {
            return true;
        }

        protected virtual bool CanExecuteFinalizeViewModel()
        {
            return true;
        }

        private DelegateCommand initializeViewModelCommand;
        private DelegateCommand finalizeViewModelCommand;

        protected abstract Task ExecuteInitializeViewModel();

        protected virtual Task ExecuteFinalizeViewModel()
        {
            return Task.CompletedTask;
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }

        protected async Task TryExecute(Func<Task> func)
        {
            // Any exception is caught here, so callers continue after the dialog closes and never
            // see the exception.
            try
            {
                await func();
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);

                // The dialog shows the exception's own message text.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, e.Message, Strings.Ok, null);
            }
        }
    }
}
