// Stand-in for Prism.Forms' IDialogService: shows a registered dialog view.
using System;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        /// <summary>
        /// Returns at once; the callback runs when the dialog's view model closes it.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
