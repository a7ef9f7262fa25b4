/*
 * Tracks unsaved changes: a dirty flag, warning text, an exit check whose result feeds a follow-up
 * call, and back, close-app and menu hooks.
 */
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface IDirtyFlagSupport
    {
        bool IsFormDirty { get; }

        string ExistingChangesWarning { get; }

        Task<bool> IsExitAllowedCheck();

        Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult);

        void OnBackButtonPressed();

        Task<bool> OnCloseAppRequested();

        Task OnMenuClicked();
    }
}
