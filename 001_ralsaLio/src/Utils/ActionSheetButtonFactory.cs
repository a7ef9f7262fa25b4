/*
 * Wraps a text and an async function into a Prism action sheet button, and exposes an IsBusy flag
 * that is raised while the function runs.
 */
using System;
using System.Threading.Tasks;
using Prism.Services;

namespace ralsaLio.Utils
{
    public class ActionSheetButtonFactory
    {
        public bool IsBusy { get; set; }

        private string Text { get; }
        private Func<Task> Func { get; }
        private bool ApplyIsBusy { get; }

        public ActionSheetButtonFactory(string text, Func<Task> func, bool applyIsBusy = true)
        {
            Text = text;
            Func = func;
            ApplyIsBusy = applyIsBusy;
        }

        public IActionSheetButton ToActionSheetButton()
        {
            return ActionSheetButton.CreateButton(Text, async () =>
            {
                // When ApplyIsBusy is false the flag is not raised, but the finally block below
                // still sets it to false.
                if (ApplyIsBusy)
                {
                    IsBusy = true;
                }

                try
                {
                    var action = Func();
                    action.Start(TaskScheduler.FromCurrentSynchronizationContext());
                    await action;
                }
                finally
                {
                    // Runs even when the function throws, so the flag does not stay true.
                    IsBusy = false;
                }
            });
        }
    }
}
