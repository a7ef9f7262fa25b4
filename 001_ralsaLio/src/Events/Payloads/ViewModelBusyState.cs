/*
 * Busy flag plus message payload; the message reads as empty when unset or null.
 */
namespace ralsaLio.Events.Payloads
{
    public class ViewModelBusyState
    {
        public bool IsBusy { get; set; }

        private string busyMessage;
        public string BusyMessage { get => busyMessage ?? string.Empty; set => busyMessage = value; }
    }
}
