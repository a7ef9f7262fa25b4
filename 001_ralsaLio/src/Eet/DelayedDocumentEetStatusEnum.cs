/*
 * EET status of a delayed document: NotSet is -1, DoNotSend 0 and Waiting 1.
 */
namespace ralsaLio.Eet
{
    public enum DelayedDocumentEetStatusEnum
    {
        NotSet = -1,
        DoNotSend,
        Waiting
    }
}
