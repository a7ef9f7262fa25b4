// Stand-in for Prism.Forms' IDialogResult: what a closed dialog hands back.
namespace Prism.Services.Dialogs
{
    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
    }
}
