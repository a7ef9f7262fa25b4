// Stand-in for Prism.Forms' IDialogParameters: values handed to and back from a dialog.
namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
        object this[string key] { get; }

        bool ContainsKey(string key);
    }
}
