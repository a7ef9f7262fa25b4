// Stand-in for Prism.Forms' IActionSheetButton: one choice of an action sheet.
namespace Prism.Services
{
    public interface IActionSheetButton
    {
        string Text { get; }

        bool IsCancel { get; }

        /// <summary>
        /// Runs the button's action, if it has one.
        /// </summary>
        void PressButton();
    }
}
