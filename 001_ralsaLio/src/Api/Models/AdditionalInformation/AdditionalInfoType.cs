namespace ralsaLio.Api.Models.AdditionalInformation
{
    /// <summary>
    /// Values must match the Type strings the server sends, because AdditionalInfoConverter
    /// compares them exactly.
    /// </summary>
    public static class AdditionalInfoType
    {
        public const string Info = "Info";

        public const string Warning = "Warning";

        /// <summary>
        /// Additional info was used to pass who should get the confirmation.
        /// </summary>
        public static string Confirmation = "Confirmation";
    }
}
