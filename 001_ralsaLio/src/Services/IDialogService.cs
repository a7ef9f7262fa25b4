/*
 * User-facing dialogs: a notification, confirmation dialogs returning a bool, a password prompt
 * returning a bool and string pair, and an action sheet built from Prism action-sheet buttons.
 */
using ralsaLio.Models;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IDialogService
    {
        void ShowNotification(string text);

        Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton = null);

        Task<Tuple<bool, string>> ShowPasswordDialog(string title, string message, string warning, string acceptButton, string cancelButton);

        Task<bool> ShowReversedDialog(string title, string message, string acceptButton, string cancelButton);

        Task DisplayActionSheetAsync(string title, params Prism.Services.IActionSheetButton[] buttons);
    }
}
