/*
 * Document-created event parameters for sale vouchers; it adds the payment count and EET status
 * before the base adds the voucher type and the Summary.
 */
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent
{
    public class AppCenterSaleVoucherCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<Document, DocumentItem>
    {
        public AppCenterSaleVoucherCreatedEventParams(Document document) : base(document)
        {
        }

        public override void SetAdditionalParams(Document document)
        {
            this.Add(nameof(document.Payments), document.Payments.Count.ToString());
            this.Add("Eet", document.EetStatus.ToString("G"));
            // The base call comes last so that its Summary includes Payments and Eet.
            base.SetAdditionalParams(document);
        }

        protected override string GetDocumentType(Document document) => document.SaleVoucherType.ToString("G");
    }
}
