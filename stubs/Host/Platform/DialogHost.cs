// Stands in for the phone's dialog windows (the Android platform's alert, action sheet and prompt
// popups that answer Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync): it keeps the open
// ones for the screen and answers them from the user's command.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    /// <summary>
    /// One open dialog: its texts, its buttons in screen order, and what answering it does.
    /// </summary>
    public class OpenDialog
    {
        public string Kind { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public List<string> Buttons { get; } = new List<string>();

        /// <summary>
        /// For a prompt: the text typed so far, and its placeholder.
        /// </summary>
        public bool HasInput { get; set; }

        public string Input { get; set; }

        public string Placeholder { get; set; }

        public int MaxLength { get; set; } = -1;

        /// <summary>
        /// Called with the tapped button's text.
        /// </summary>
        public Action<string> Answer { get; set; }

        /// <summary>
        /// What the back button does to it (the dialog is cancelled).
        /// </summary>
        public Action Cancel { get; set; }
    }

    public class DialogHost
    {
        private readonly List<OpenDialog> dialogs = new List<OpenDialog>();

        public DialogHost()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => this.Show(FromAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => this.Show(FromActionSheet(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => this.Show(FromPrompt(args)));
        }

        /// <summary>
        /// The dialog on top, which takes the user's taps; null when none is open.
        /// </summary>
        public OpenDialog Current
        {
            get
            {
                lock (this.dialogs)
                {
                    return this.dialogs.LastOrDefault();
                }
            }
        }

        public int Count
        {
            get
            {
                lock (this.dialogs)
                {
                    return this.dialogs.Count;
                }
            }
        }

        public void Show(OpenDialog dialog)
        {
            lock (this.dialogs)
            {
                this.dialogs.Add(dialog);
            }
        }

        /// <summary>
        /// Taps a button of the dialog on top; false when it has no such button.
        /// </summary>
        public bool Tap(string button)
        {
            OpenDialog dialog = this.Current;
            string match = dialog?.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase))
                ?? dialog?.Buttons.FirstOrDefault(b => b.StartsWith(button, StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                return false;
            }

            this.Close(dialog);
            dialog.Answer(match);
            return true;
        }

        public void Cancel()
        {
            OpenDialog dialog = this.Current;
            if (dialog != null)
            {
                this.Close(dialog);
                dialog.Cancel();
            }
        }

        public void Clear()
        {
            lock (this.dialogs)
            {
                this.dialogs.Clear();
            }
        }

        private void Close(OpenDialog dialog)
        {
            lock (this.dialogs)
            {
                this.dialogs.Remove(dialog);
            }
        }

        private static OpenDialog FromAlert(AlertArguments args)
        {
            OpenDialog dialog = new OpenDialog { Kind = "alert", Title = args.Title, Message = args.Message };
            if (args.Accept != null)
            {
                dialog.Buttons.Add(args.Accept);
            }

            if (args.Cancel != null)
            {
                dialog.Buttons.Add(args.Cancel);
            }

            // The accept button answers true; the cancel button and the back button false.
            dialog.Answer = button => args.SetResult(args.Accept != null && button == args.Accept);
            dialog.Cancel = () => args.SetResult(false);
            return dialog;
        }

        private static OpenDialog FromActionSheet(ActionSheetArguments args)
        {
            OpenDialog dialog = new OpenDialog { Kind = "action sheet", Title = args.Title };
            if (args.Destruction != null)
            {
                dialog.Buttons.Add(args.Destruction);
            }

            dialog.Buttons.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            if (args.Cancel != null)
            {
                dialog.Buttons.Add(args.Cancel);
            }

            dialog.Answer = args.SetResult;
            dialog.Cancel = () => args.SetResult(null);
            return dialog;
        }

        private static OpenDialog FromPrompt(PromptArguments args)
        {
            OpenDialog dialog = new OpenDialog
            {
                Kind = "prompt",
                Title = args.Title,
                Message = args.Message,
                HasInput = true,
                Input = args.InitialValue ?? string.Empty,
                Placeholder = args.Placeholder,
                MaxLength = args.MaxLength
            };
            dialog.Buttons.Add(args.Accept);
            dialog.Buttons.Add(args.Cancel);
            // Accept answers the typed text, cancel and back answer null.
            dialog.Answer = button => args.SetResult(button == args.Accept ? dialog.Input : null);
            dialog.Cancel = () => args.SetResult(null);
            return dialog;
        }
    }
}
