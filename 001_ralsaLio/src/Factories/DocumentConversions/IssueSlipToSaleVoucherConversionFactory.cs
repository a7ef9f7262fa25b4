using ralsaLio.Constants;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Factories.DocumentConversions
{
    /// <summary>
    /// Factory converting IssueSlip document to SaleVoucher document.
    /// </summary>
    /// <seealso cref="ralsaLio.Factories.DocumentConversions.DocumentConversionFactoryBase{IssueSlip, IssueSlipItem, Document, DocumentItem}" />
    public class IssueSlipToSaleVoucherConversionFactory : DocumentConversionFactoryBase<IssueSlip, IssueSlipItem, Document, DocumentItem>
    {
        /// <summary>
        /// Convert device document to other type of document on the backend.
        /// </summary>
        /// <param name="document">Document to convert</param>
        /// <returns>
        /// New object instance converted to other document type.
        /// </returns>
        public override Document ConvertToOtherDocument(IssueSlip document)
        {
            Document newDocument = base.ConvertToOtherDocument(document);

            // Sets the voucher type, which the base conversion does not copy.
            newDocument.SaleVoucherType = SaleVoucherType.SaleVoucher;

            return newDocument;
        }

        protected override DocumentItem ConvertDocumentItem(IssueSlipItem item)
        {
            DocumentItem newDocumentItem = base.ConvertDocumentItem(item);

            return newDocumentItem;
        }
    }
}
