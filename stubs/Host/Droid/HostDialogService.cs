// Stands in for 002's DroidDialogService: dialogs are the text screen's dialogs (answered by the
// user's tap or back), notifications (the phone's snackbar) are shown once on the screen.
using System;
using System.Threading.Tasks;
using Host.Platform;
using Prism.Services;
using ralsaLio.Providers;
using ralsaLio.Services;
using Xamarin.Essentials;

namespace Host.Droid
{
    public class HostDialogService : IDialogService
    {
        public void ShowNotification(string text)
        {
            HeadlessPlatform.Notify(text);
        }

        /// <summary>
        /// Back answers false, as the cancel button does.
        /// </summary>
        public Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton = null)
        {
            return ShowDialogAsync(title, message, acceptButton, cancelButton, false);
        }

        /// <summary>
        /// Back answers true.
        /// </summary>
        public Task<bool> ShowReversedDialog(string title, string message, string acceptButton, string cancelButton)
        {
            return ShowDialogAsync(title, message, acceptButton, cancelButton, true);
        }

        /// <summary>
        /// A password field under the message, the warning under it; cancel and back answer
        /// (false, empty).
        /// </summary>
        public async Task<Tuple<bool, string>> ShowPasswordDialog(string title, string message, string warning, string acceptButton, string cancelButton)
        {
            TaskCompletionSource<Tuple<bool, string>> result = new TaskCompletionSource<Tuple<bool, string>>();
            OpenDialog dialog = new OpenDialog
            {
                Kind = "password",
                Title = title,
                Message = string.IsNullOrEmpty(warning) ? message : message + "\n" + warning,
                HasInput = true,
                Input = string.Empty
            };
            dialog.Buttons.Add(acceptButton);
            dialog.Buttons.Add(cancelButton);
            dialog.Answer = button => result.TrySetResult(button == acceptButton
                ? new Tuple<bool, string>(true, dialog.Input)
                : new Tuple<bool, string>(false, string.Empty));
            dialog.Cancel = () => result.TrySetResult(new Tuple<bool, string>(false, string.Empty));

            await MainThread.InvokeOnMainThreadAsync(() => HeadlessPlatform.Dialogs.Show(dialog));

            return await result.Task;
        }

        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            await ContainerProvider.Resolve<IPageDialogService>().DisplayActionSheetAsync(title, buttons);
        }

        private static async Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton, bool returnOnCancel)
        {
            TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
            OpenDialog dialog = new OpenDialog { Kind = "dialog", Title = title, Message = message };
            dialog.Buttons.Add(acceptButton);
            if (!string.IsNullOrEmpty(cancelButton))
            {
                dialog.Buttons.Add(cancelButton);
            }

            dialog.Answer = button => result.TrySetResult(button == acceptButton);
            dialog.Cancel = () => result.TrySetResult(returnOnCancel);

            await MainThread.InvokeOnMainThreadAsync(() => HeadlessPlatform.Dialogs.Show(dialog));

            return await result.Task;
        }
    }
}
