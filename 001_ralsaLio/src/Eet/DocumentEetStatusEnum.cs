/*
 * EET states of a document, DoNotSend (0) through DoNotEnter (7).
 */
namespace ralsaLio.Eet
{
    public enum DocumentEetStatusEnum
    {
        DoNotSend,
        Waiting,
        Success,
        SuccessWithWarning,
        Error,
        InvalidData,
        SimplifiedMode,
        DoNotEnter
    }
}
