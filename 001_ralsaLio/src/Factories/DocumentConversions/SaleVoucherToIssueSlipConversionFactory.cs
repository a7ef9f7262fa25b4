using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Enumerations;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Factories.DocumentConversions
{
    /// <summary>
    /// Factory converting SaleVoucher document to IssueSlip document.
    /// </summary>
    /// <seealso cref="ralsaLio.Factories.DocumentConversions.DocumentConversionFactoryBase{Document, DocumentItem, IssueSlip, IssueSlipItem}" />
    public class SaleVoucherToIssueSlipConversionFactory : DocumentConversionFactoryBase<Document, DocumentItem, IssueSlip, IssueSlipItem>
    {
        /// <summary>
        /// Convert device document to other type of document on the backend.
        /// </summary>
        /// <param name="document">Document to convert</param>
        /// <returns>
        /// New object instance converted to other document type.
        /// </returns>
        public override IssueSlip ConvertToOtherDocument(Document document)
        {
            IssueSlip newDocument = base.ConvertToOtherDocument(document);

            // A slip created from a voucher always starts as Unfinished.
            newDocument.IssueSlipStatus = IssueSlipStatusEnum.Unfinished;

            return newDocument;
        }

        /// <summary>
        /// Converts the device document item to out type of document item.
        /// </summary>
        /// <param name="item">The item to convert</param>
        /// <returns>
        /// New object instance converted to other document item type.
        /// </returns>
        protected override IssueSlipItem ConvertDocumentItem(DocumentItem item)
        {
            IssueSlipItem newDocumentItem = base.ConvertDocumentItem(item);

            // Order links and transferred amounts are reset because a voucher item has no
            // received-order origin.
            newDocumentItem.ReceivedOrderItemId = null;
            newDocumentItem.TransferredQuantity = 0;

            return newDocumentItem;
        }
    }
}
