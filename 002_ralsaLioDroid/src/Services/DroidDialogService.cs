/*
 * Shows Android-native dialogs and notifications and turns their button taps into awaitable
 * results. Each dialog method builds an AlertDialog on the current activity, shows it on the main
 * thread and returns a TaskCompletionSource task. That task is completed by the positive button,
 * the negative button or a cancel listener, and TrySetResult keeps whichever answer comes first.
 * The plain and reversed confirmation dialogs share one private builder and differ only in what a
 * cancel without a button returns. The password dialog puts an EditText and an optional red
 * warning in a FrameLayout and requests the keyboard after a short delay, while action sheets go
 * to Prism's page dialog service.
 */
using AndroidX.AppCompat.App;
using Java.Lang;

using ralsaLio.Droid.Utils;
using ralsaLio.Providers;
using ralsaLio.Services;

using Plugin.CurrentActivity;

using System;
using System.Threading.Tasks;
using ralsaLio.Resources;

using Android.Content;
using Android.Views;

using Google.Android.Material.Snackbar;

using Prism.Services;

using Xamarin.Essentials;

namespace ralsaLio.Droid.Services
{
    internal class DroidDialogService : IDialogService
    {
        public void ShowNotification(string text)
        {
            Android.App.Activity activity = CrossCurrentActivity.Current.Activity;

            // Snackbars are shown only over MainActivity; on any other activity the text is
            // silently dropped.
            if (activity is MainActivity)
            {
                Snackbar.Make(activity.FindViewById(Android.Resource.Id.Content), text, Snackbar.LengthLong)
                    .Show();
            }
        }
        public async Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton = null)
        {
            // Passing false means that dismissing the dialog without pressing a button counts as
            // declining.
            return await ShowDialogAsync(title, message, acceptButton, cancelButton, false);
        }
        public async Task<Tuple<bool, string>> ShowPasswordDialog(string title, string message, string warning, string acceptButton, string cancelButton)
        {
            TaskCompletionSource<Tuple<bool, string>> passwordDialogResult = new TaskCompletionSource<Tuple<bool, string>>();

            // Density converts dp to pixels: on a screen with density 3.0 the 19 dp side margin
            // becomes (int)(19 * 3.0) = 57 px.
            float density = CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics.Density;

            Android.Widget.FrameLayout viewLayout = new Android.Widget.FrameLayout(CrossCurrentActivity.Current.Activity);
            Android.Widget.FrameLayout.LayoutParams editTextParams = new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                LeftMargin = (int)(19 * density),
                RightMargin = (int)(19 * density),
                TopMargin = (int)(10 * density),
            };
            // The warning's 60 dp top margin places it below the input field, because a
            // FrameLayout stacks its children instead of laying them out in sequence.
            Android.Widget.FrameLayout.LayoutParams textViewParams = new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                LeftMargin = (int)(22 * density),
                RightMargin = (int)(19 * density),
                TopMargin = (int)(60 * density),
            };

            Android.Widget.EditText passwordEditText = new Android.Widget.EditText(CrossCurrentActivity.Current.Activity)
            {
                InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword,
                LayoutParameters = editTextParams
            };
            viewLayout.AddView(passwordEditText);

            // A null or empty warning adds no text view at all.
            if (!string.IsNullOrEmpty(warning))
            {
                Android.Widget.TextView warningTextView = new Android.Widget.TextView(CrossCurrentActivity.Current.Activity)
                {
                    Text = warning,
                    LayoutParameters = textViewParams
                };
                warningTextView.SetTextColor(Android.Graphics.Color.Red);

                viewLayout.AddView(warningTextView);
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(acceptButton, (sender, args) => passwordDialogResult.TrySetResult(new Tuple<bool, string>(true, passwordEditText.Text)));
            // Declining returns false with an empty string, so the typed text reaches the caller
            // only through the accept button.
            builder.SetNegativeButton(cancelButton, (sender, args) => passwordDialogResult.TrySetResult(new Tuple<bool, string>(false, string.Empty)));
            builder.SetOnCancelListener(new PasswordDialogCancelListener(passwordDialogResult));
            builder.SetView(viewLayout);

            // The dialog is created and shown on the UI thread; this await returns once it is
            // shown, not when the user answers.
            await MainThread.InvokeOnMainThreadAsync(() => builder.Create().Show());

            // The short pause gives the dialog a moment to appear before the soft keyboard is
            // requested for the password field.
            await Task.Delay(100);

            Android.Views.InputMethods.InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity).ShowSoftInput(passwordEditText, Android.Views.InputMethods.ShowFlags.Implicit);

            return await passwordDialogResult.Task;
        }

        public async Task<bool> ShowReversedDialog(string title, string message, string acceptButton, string cancelButton)
        {
            // Passing true makes a cancel without a button report true, the same result as the
            // accept button.
            return await ShowDialogAsync(title, message, acceptButton, cancelButton, true);
        }

        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            await ContainerProvider.Resolve<IPageDialogService>().DisplayActionSheetAsync(title, buttons);
        }

        private async Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton, bool returnOnCancel)
        {
            TaskCompletionSource<bool> dialogResult = new TaskCompletionSource<bool>();

            AlertDialog.Builder builder = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(acceptButton, (sender, args) => dialogResult.TrySetResult(true));
            // Without cancel text no negative button is added, so the dialog ends only through
            // accept or a cancel.
            if (!string.IsNullOrEmpty(cancelButton))
            {
                builder.SetNegativeButton(cancelButton, (sender, args) => dialogResult.TrySetResult(false));
            }
            // The listener handles dismissals without a button, which would otherwise leave the
            // returned task pending forever.
            builder.SetOnCancelListener(new DialogCancelListener(dialogResult, returnOnCancel));

            await MainThread.InvokeOnMainThreadAsync(() => builder.Create().Show());

            return await dialogResult.Task;
        }

        /// <summary>
        /// Completes the password task with (false, empty string) when the dialog is cancelled
        /// without a button.
        /// </summary>
        private class PasswordDialogCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private TaskCompletionSource<Tuple<bool, string>> PasswordDialogResult { get; }

            internal PasswordDialogCancelListener(TaskCompletionSource<Tuple<bool, string>> passwordDialogResult)
            {
                PasswordDialogResult = passwordDialogResult;
            }

            public void OnCancel(Android.Content.IDialogInterface dialog)
            {
                PasswordDialogResult.TrySetResult(new Tuple<bool, string>(false, string.Empty));
            }
        }

        private class DialogCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private TaskCompletionSource<bool> DialogResult { get; }

            private bool ResultOnCancel { get; }

            internal DialogCancelListener(TaskCompletionSource<bool> dialogResult, bool resultOnCancel)
            {
                DialogResult = dialogResult;
                ResultOnCancel = resultOnCancel;
            }

            /// <summary>
            /// TrySetResult ignores a cancel that arrives after a button has already set the
            /// result.
            /// </summary>
            public void OnCancel(Android.Content.IDialogInterface dialog)
            {
                DialogResult.TrySetResult(ResultOnCancel);
            }
        }
    }
}
