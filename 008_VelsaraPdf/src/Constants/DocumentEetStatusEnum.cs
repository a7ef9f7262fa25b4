namespace Velsara.Pdf.Constants
{
    /// <summary>
    /// State of a document's sale registration (EET), in the order the application keeps it;
    /// NoEet marks a document that is never registered.
    /// </summary>
    public enum DocumentEetStatusEnum
    {
        DoNotSend,
        Waiting,
        Success,
        SuccessWithWarning,
        Error,
        InvalidData,
        SimplifiedMode,
        DoNotEnter,
        NoEet,
    }
}
