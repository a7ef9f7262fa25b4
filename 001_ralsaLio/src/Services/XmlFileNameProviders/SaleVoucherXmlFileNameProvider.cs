using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;

namespace ralsaLio.Services.XmlFileNameProviders
{
    /// <summary>
    /// Provides the name of file for exported xml files from Sale Voucher documents export.
    /// </summary>
    public class SaleVoucherXmlFileNameProvider : DocumentXmlFileNameProviderBase<Document, DocumentItem>
    {
        /// <summary>
        /// Gets the prefix for file for a single document.
        /// </summary>
        /// <value>Sale Voucher</value>
        protected override string SingleDocumentFileNamePrefix => Strings.SaleVoucher;

        /// <summary>
        /// Gets the prefix for file for the list of documents.
        /// </summary>
        /// <value>Sale vouchers</value>
        protected override string MultipleDocumentsFileNamePrefix => Strings.SaleVouchers;
    }
}
