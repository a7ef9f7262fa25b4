// Part of the Prism stand-in: the result passed to a dialog's callback.
namespace Prism.Services.Dialogs
{
    internal class DialogResult : IDialogResult
    {
        public IDialogParameters Parameters { get; }

        public DialogResult(IDialogParameters parameters)
        {
            Parameters = parameters;
        }
    }
}
