// Stands in for the phone's screen and touch: prints the current page as text and acts on the
// user's commands (tap, type, pick, back), then lets the main loop run until the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Host.Platform;
using Xamarin.Forms;

namespace Host
{
    public class Screen
    {
        /// <summary>
        /// Effects that make a view clickable on the phone (the platform effect runs a command on a
        /// click), by the effect's type, with what a tap does.
        /// </summary>
        public Dictionary<Type, Action<View>> EffectTaps { get; } = new Dictionary<Type, Action<View>>();

        /// <summary>
        /// A head's own two-state views (drawn by its renderers), by type, with the bool property a
        /// tap flips.
        /// </summary>
        public Dictionary<Type, BindableProperty> Toggles { get; } = new Dictionary<Type, BindableProperty>();

        /// <summary>
        /// What the phone's back button does when no dialog is open; by default the platform's
        /// (close the menu, else the page handles it, else the app closes). A head replaces it with
        /// its activity's.
        /// </summary>
        public Action BackPressed { get; set; }

        /// <summary>
        /// What the last command said besides the screen (no such element, ...).
        /// </summary>
        public string Message { get; private set; }

        public bool Closed => HeadlessPlatform.Services.QuitRequested;

        public Screen()
        {
            this.BackPressed = PlatformBack;
        }

        /// <summary>
        /// The Android platform's back: sends the back button to the page on top (a navigation page
        /// pops, a modal page closes); a press nobody takes closes the app.
        /// </summary>
        public static void PlatformBack()
        {
            Page root = Application.Current?.MainPage;
            Page top = root?.Navigation.ModalStack.LastOrDefault() ?? root;
            if (top == null || !top.SendBackButtonPressed())
            {
                HeadlessPlatform.Services.QuitApplication();
            }
        }

        public List<ScreenItem> Read()
        {
            return new ScreenReader(this.EffectTaps, this.Toggles).Read();
        }

        /// <summary>
        /// The screen as text: the page, then an open dialog, then notifications and errors (each
        /// shown once).
        /// </summary>
        public string Render()
        {
            StringBuilder text = new StringBuilder();
            foreach (ScreenItem item in this.Read().Where(i => i.Line != null))
            {
                text.Append(new string(' ', 2 * item.Indent)).AppendLine(item.Line);
            }

            OpenDialog dialog = HeadlessPlatform.Dialogs.Current;
            if (dialog != null)
            {
                text.AppendLine("+-- " + dialog.Kind + (string.IsNullOrEmpty(dialog.Title) ? string.Empty : ": " + dialog.Title));
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    foreach (string line in dialog.Message.Replace("\r", string.Empty).Split('\n'))
                    {
                        text.AppendLine("| " + line);
                    }
                }

                if (dialog.HasInput)
                {
                    text.AppendLine("| input: \"" + dialog.Input + "\"" + (string.IsNullOrEmpty(dialog.Placeholder) ? string.Empty : " (" + dialog.Placeholder + ")"));
                }

                text.AppendLine("+-- " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            }

            while (HeadlessPlatform.Notifications.TryDequeue(out string notification))
            {
                text.AppendLine("notification: " + notification);
            }

            while (HeadlessPlatform.Loop.UnhandledExceptions.TryDequeue(out Exception error))
            {
                text.AppendLine("!! " + error.GetType().Name + ": " + error.Message);
                Console.Error.WriteLine(error);
            }

            if (this.Message != null)
            {
                text.AppendLine("! " + this.Message);
                this.Message = null;
            }

            return text.ToString();
        }

        /// <summary>
        /// The text screen's session: settles, prints the screen, reads a command, until quit, end of
        /// input or the app closes. Read commands are echoed after the prompt when the input is not a
        /// terminal, so a transcript reads like a session.
        /// </summary>
        public void RunConsole(System.IO.TextReader input, System.IO.TextWriter output, bool echo)
        {
            this.Settle();
            while (true)
            {
                output.Write(this.Render());
                if (this.Closed)
                {
                    break;
                }

                output.Write("> ");
                output.Flush();
                string line = input.ReadLine();
                if (echo)
                {
                    output.WriteLine(line ?? "(end of input)");
                }

                output.WriteLine();
                if (!this.Execute(line))
                {
                    break;
                }
            }

            // Leaving the app sends it to sleep, as the phone does when its screen goes away.
            HeadlessPlatform.Loop.Attach();
            Application.Current?.SendSleep();
            this.Settle();
        }

        /// <summary>
        /// Runs one command line; false for quit (or end of input). Unknown or failed commands leave
        /// a message for the next render.
        /// </summary>
        public bool Execute(string line)
        {
            if (line == null)
            {
                return false;
            }

            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "":
                    this.Settle();
                    return true;
                case "tap":
                    this.Tap(rest);
                    return true;
                case "type":
                    this.TypeLine(rest);
                    return true;
                case "pick":
                    this.PickLine(rest);
                    return true;
                case "back":
                    this.Back();
                    return true;
                case "quit":
                    return false;
                default:
                    this.Message = "unknown command '" + command + "' (tap, type, pick, back, quit)";
                    return true;
            }
        }

        /// <summary>
        /// Taps what shows the text or has the AutomationId (an open dialog takes all taps).
        /// </summary>
        public bool Tap(string target)
        {
            ScreenItem item = Find(this.Read().Where(i => i.Tap != null), Unquote(target));
            if (item == null)
            {
                this.Message = "nothing to tap: " + target;
                this.Settle();
                return false;
            }

            return this.Act(item, item.Tap);
        }

        /// <summary>
        /// Types the text into the input with that AutomationId, placeholder, label before it or
        /// number (#1); into the open prompt when there is one.
        /// </summary>
        public bool Type(string target, string text)
        {
            OpenDialog dialog = HeadlessPlatform.Dialogs.Current;
            if (dialog != null && dialog.HasInput)
            {
                dialog.Input = dialog.MaxLength >= 0 && text.Length > dialog.MaxLength ? text.Substring(0, dialog.MaxLength) : text;
                this.Settle();
                return true;
            }

            ScreenItem item = Find(this.Read().Where(i => i.Type != null), target);
            if (item == null)
            {
                this.Message = "nothing to type into: " + target;
                this.Settle();
                return false;
            }

            return this.Act(item, () => item.Type(text));
        }

        /// <summary>
        /// Picks a row (its number from 1, or its text) of the list or picker with that
        /// AutomationId, title, label before it or number (#1); a button of an open dialog.
        /// </summary>
        public bool Pick(string target, string row)
        {
            List<ScreenItem> items = this.Read();
            if (HeadlessPlatform.Dialogs.Current != null)
            {
                List<string> buttons = HeadlessPlatform.Dialogs.Current.Buttons;
                int dialogRow = RowIndex(buttons, row);
                return dialogRow >= 0 ? this.Tap(buttons[dialogRow]) : this.Tap(row);
            }

            List<ScreenItem> pickables = items.Where(i => i.PickRow != null).ToList();
            ScreenItem item = string.IsNullOrEmpty(target) && pickables.Count == 1 ? pickables[0] : Find(pickables, target);
            if (item == null)
            {
                this.Message = "no list or picker: " + target;
                this.Settle();
                return false;
            }

            int index = RowIndex(item.Rows, row);
            if (index < 0)
            {
                this.Message = "no row " + row + " in " + item.Line;
                this.Settle();
                return false;
            }

            return this.Act(item, () => item.PickRow(index));
        }

        /// <summary>
        /// The phone's back button: cancels an open dialog, else closes an open menu (the drawer takes
        /// the key), else does <see cref="BackPressed"/>.
        /// </summary>
        public void Back()
        {
            HeadlessPlatform.Loop.Attach();
            FlyoutPage openFlyout = HeadlessPlatform.VisiblePages(false).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (HeadlessPlatform.Dialogs.Current != null)
            {
                HeadlessPlatform.Dialogs.Cancel();
            }
            else if (openFlyout != null)
            {
                openFlyout.IsPresented = false;
            }
            else
            {
                this.BackPressed();
            }

            this.Settle();
        }

        /// <summary>
        /// Lets the main loop run until the app is idle, and on while the app shows it is working (a
        /// running activity indicator) and asks nothing: a user waits for it. An answer that takes a
        /// moment (a server on the network) leaves the loop quiet for a while without the app being
        /// done.
        /// </summary>
        public void Settle()
        {
            Stopwatch waiting = Stopwatch.StartNew();
            do
            {
                HeadlessPlatform.Loop.RunUntilIdle();
            }
            while (waiting.Elapsed < TimeSpan.FromSeconds(60) && HeadlessPlatform.Dialogs.Current == null && this.Read().Any(i => i.Element is ActivityIndicator));
        }

        private bool Act(ScreenItem item, Action action)
        {
            if (!item.Enabled)
            {
                this.Message = "disabled: " + (item.Line ?? item.Names.FirstOrDefault());
                this.Settle();
                return false;
            }

            HeadlessPlatform.Loop.Attach();
            try
            {
                action();
            }
            catch (Exception e)
            {
                HeadlessPlatform.Loop.UnhandledExceptions.Enqueue(e);
            }

            this.Settle();
            return true;
        }

        private void TypeLine(string rest)
        {
            OpenDialog dialog = HeadlessPlatform.Dialogs.Current;
            if (dialog != null && dialog.HasInput)
            {
                this.Type(null, Unquote(rest));
                return;
            }

            (string target, string text) = this.SplitTarget(rest, this.Read().Where(i => i.Type != null).ToList());
            this.Type(target, text);
        }

        private void PickLine(string rest)
        {
            if (HeadlessPlatform.Dialogs.Current != null)
            {
                this.Pick(null, Unquote(rest));
                return;
            }

            List<ScreenItem> pickables = this.Read().Where(i => i.PickRow != null).ToList();
            (string target, string row) = this.SplitTarget(rest, pickables);
            if (string.IsNullOrEmpty(row) && pickables.Count == 1)
            {
                this.Pick(null, target);
                return;
            }

            this.Pick(target, row);
        }

        /// <summary>
        /// Splits "target rest": a quoted target, else the longest leading words that name one of
        /// the items, else the first word.
        /// </summary>
        private (string target, string rest) SplitTarget(string line, List<ScreenItem> items)
        {
            if (line.StartsWith("\""))
            {
                int end = line.IndexOf('"', 1);
                if (end > 0)
                {
                    return (line.Substring(1, end - 1), Unquote(line.Substring(end + 1).Trim()));
                }
            }

            string[] words = line.Split(' ');
            for (int count = words.Length; count >= 1; count--)
            {
                string target = string.Join(" ", words.Take(count));
                if (items.Any(i => i.Names.Any(n => string.Equals(n, target, StringComparison.OrdinalIgnoreCase))))
                {
                    return (target, Unquote(string.Join(" ", words.Skip(count))));
                }
            }

            if (items.Count == 1 && !items[0].Names.Any(n => n.StartsWith(words[0], StringComparison.OrdinalIgnoreCase)))
            {
                return (null, Unquote(line));
            }

            return (words[0], Unquote(string.Join(" ", words.Skip(1))));
        }

        /// <summary>
        /// The first item named exactly so (case aside), else the first whose name starts so, else the
        /// first whose name holds it.
        /// </summary>
        private static ScreenItem Find(IEnumerable<ScreenItem> items, string target)
        {
            List<ScreenItem> list = items.ToList();
            if (HeadlessPlatform.Dialogs.Current != null)
            {
                list = list.Where(i => i.Kind == ScreenItemKind.DialogButton).ToList();
            }

            if (target == null)
            {
                return list.Count == 1 ? list[0] : null;
            }

            return list.FirstOrDefault(i => i.Names.Any(n => string.Equals(n, target, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(i => i.Names.Any(n => n.StartsWith(target, StringComparison.OrdinalIgnoreCase)))
                ?? list.FirstOrDefault(i => i.Names.Any(n => n.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static int RowIndex(List<string> rows, string row)
        {
            row = Unquote(row);
            if (int.TryParse(row, out int number) && number >= 1 && number <= rows.Count
                && !rows.Any(r => string.Equals(r, row, StringComparison.OrdinalIgnoreCase)))
            {
                return number - 1;
            }

            int index = rows.FindIndex(r => string.Equals(r, row, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                index = rows.FindIndex(r => r.StartsWith(row, StringComparison.OrdinalIgnoreCase));
            }

            if (index < 0)
            {
                index = rows.FindIndex(r => r.IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            return index;
        }

        private static string Unquote(string text)
        {
            text = text?.Trim() ?? string.Empty;
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
