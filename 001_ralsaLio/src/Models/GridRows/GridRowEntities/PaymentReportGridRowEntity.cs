using ralsaLio.Constants;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    /// <summary>
    /// Raw payment row read for the payment report.
    /// </summary>
    public class PaymentReportGridRowEntity : ReportGridRowEntityBase
    {
        public string PaymentMethodName { get; set; }

        public decimal AcceptedAmountInCzk { get; set; }

        /// <summary>
        /// Pomocná vlastnost, která nám pomůže uřčit, zda se jedná o vydání peněz, protože může se jednat o záporné nebo kladné pokladní doklady
        /// </summary>
        public SaleVoucherType DocumentType { get; set; }

        public decimal AcceptedAmount { get; set; }

        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Total price of the whole document, not of this payment.
        /// </summary>
        public decimal DocumentTotalPrice { get; set; }
    }
}
