// Stand-in for Prism.Forms' ActionSheetButton.
using System;

namespace Prism.Services
{
    public class ActionSheetButton : IActionSheetButton
    {
        private readonly Action action;

        public string Text { get; }

        public bool IsCancel { get; }

        private ActionSheetButton(string text, Action action, bool isCancel)
        {
            Text = text;
            this.action = action;
            IsCancel = isCancel;
        }

        public static IActionSheetButton CreateButton(string text, Action action)
        {
            return new ActionSheetButton(text, action, false);
        }

        public static IActionSheetButton CreateCancelButton(string text)
        {
            return new ActionSheetButton(text, null, true);
        }

        public static IActionSheetButton CreateCancelButton(string text, Action action)
        {
            return new ActionSheetButton(text, action, true);
        }

        public void PressButton()
        {
            action?.Invoke();
        }
    }
}
