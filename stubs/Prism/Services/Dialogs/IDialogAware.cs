// Stand-in for Prism.Forms' IDialogAware: the view model of a dialog.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        /// <summary>
        /// Raised by the view model to close the dialog with the given result parameters.
        /// </summary>
        event Action<IDialogParameters> RequestClose;
    }
}
