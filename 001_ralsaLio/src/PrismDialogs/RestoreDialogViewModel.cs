/*
 * Backs a Prism dialog about a duplicate company unit. On opening, it builds its message from the
 * name passed in the dialog parameters. Its close command hands the chosen result back to the
 * caller through RequestClose.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace ralsaLio.PrismDialogs
{
    public class RestoreDialogViewModel : BindableBase, IDialogAware
    {
        private string message;
        private DelegateCommand<RestoreDialogResultEnum?> closeDialogCommand;

        public string Title => $"{Resources.Strings.Error} - {Resources.Strings.DuplicateCompanyUnit}";
        public string Message
        {
            get { return message; }
            set
            {
                // Returning early on an unchanged value means bindings get a change notification
                // only on a real change.
                if (message == value)
                    return;
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// The command is created on first access and then cached, so every binding shares one
        /// instance.
        /// </summary>
        public DelegateCommand<RestoreDialogResultEnum?> CloseDialogCommand =>
                    closeDialogCommand ?? (closeDialogCommand = new DelegateCommand<RestoreDialogResultEnum?>(ExecuteCloseDialogCommand, CanExecuteCloseDialogCommand));

        void ExecuteCloseDialogCommand(RestoreDialogResultEnum? restoreDialogResult)
        {
            // The result, which may be null, travels under the key "RestoreDialogResult", and the
            // caller must read that exact key.
            RequestClose?.Invoke(new DialogParameters { { "RestoreDialogResult", restoreDialogResult } });
        }

        bool CanExecuteCloseDialogCommand(RestoreDialogResultEnum? restoreDialogResult)
        {
            return true;
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Without this key, Message keeps its earlier value, which is null on a first opening.
            if (parameters.ContainsKey("DuplicateCompanyUnitName"))
            {
                // The two resource strings, joined by a space, form the format text, and the
                // duplicate name is its only argument.
                Message = string.Format($"{Resources.Strings.CompanyUnitWithCashBoxNameAlreadyExists} {Resources.Strings.ChooseRewriteOrOpenCompanyUnit}", (string)parameters["DuplicateCompanyUnitName"]);
            }
        }

        public event Action<IDialogParameters> RequestClose;
    }
}
