/*
 * Outcome of an EET send attempt: sent, not sent or canceled.
 */
namespace ralsaLio.Eet
{
    public enum EetSendingResultEnum
    {
        Sent,
        WasNotSent,
        SendingCanceled
    }
}
