/*
 * String identifiers for buttons, kept as constants; each value repeats its field name, with one
 * exception.
 */
namespace ralsaLio.Constants
{
    /// <summary>
    /// Constants for id of controls, which are used by tests
    /// </summary>
    public class ControlId
    {
        public const string PrintSalesReportButton = "PrintSalesReportButton";
        public const string PrintPreviewButton = "PrintPreviewButton";
        public const string BackupButton = "BackupButton";
        public const string RestoreButton = "RestoreButton";
        public const string ImportPackageButton = "ImportPackageButton";
        /// <summary>
        /// The value differs from the field name, so anything that finds this control by id sees
        /// "DeleteDataButton", not "DeleteCompanyUnitButton".
        /// </summary>
        public const string DeleteCompanyUnitButton = "DeleteDataButton";
        public const string ExportAllDocumentsButton = "ExportAllDocumentsButton";
        public const string ExportNewDocumentsButton = "ExportNewDocumentsButton";
        public const string ExportNotConfirmedDocumentsButton = "ExportNotConfirmedDocumentsButton";
        public const string ChooseCertificateButton = "ChooseCertificateButton";
    }
}
