/*
 * Holds a busy flag and the message shown while busy.
 */
namespace ralsaLio.ViewModels.BaseViewModels
{
    public interface IViewModelWithIsBusySupport
    {
        bool IsBusy { get; set; }

        string BusyMessage { get; set; }
    }
}
