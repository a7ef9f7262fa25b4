/*
 * Exposes a form-busy flag, an event for its change and a method that raises it.
 */
using System.ComponentModel;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface IBusyFlagSupport
    {
        bool IsFormBusy { get; }

        event PropertyChangedEventHandler IsFormBusyChanged;

        void RaiseIsFormBusyChanged();
    }
}
