namespace ralsaLio.Constants
{
    /// <summary>
    /// Event names used when reporting errors.
    /// </summary>
    public class HockeyAppEventNames
    {
        /// <summary>
        /// Printing of created document fails
        /// </summary>
        public const string DocumentPrintError = nameof(DocumentPrintError);
    }
}
