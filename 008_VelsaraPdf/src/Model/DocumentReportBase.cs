using Velsara.Pdf.Providers.CustomerAndSupplier;

namespace Velsara.Pdf.Model
{
    /// <summary>
    /// Data of a document report: supplier, customer, bank account, payment symbols and the QR
    /// payment text.
    /// </summary>
    public abstract class DocumentReportBase : ReportBase
    {
        public SupplierModel SupplierModel { get; set; }

        public CustomerModel CustomerModel { get; set; }

        public BankAccountModel BankAccountModel { get; set; }

        public string SymVar { get; set; }

        public string SymConst { get; set; }

        /// <summary>
        /// Text encoded in the payment QR code; blank gives no code.
        /// </summary>
        public string QrCode { get; set; }
    }
}
