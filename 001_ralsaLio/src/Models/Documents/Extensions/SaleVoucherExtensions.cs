/*
 * Sale-voucher helpers for working out change due and mapping a voucher type to a fixed short
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Models.Documents.Extensions
{
    public static class SaleVoucherExtensions
    {
        private static Dictionary<SaleVoucherType, string> SaleVoucherTypeDictionary = new Dictionary<SaleVoucherType, string>
        {
            { SaleVoucherType.SaleVoucher, "saleVoucher" },
            { SaleVoucherType.Deposit, "deposit" },
            { SaleVoucherType.Withdrawal, "withdrawal" }
        };

        public static decimal GetRefundAmount(this ralsaLio.Models.Documents.SaleVoucher.Document document)
        {
            var payment = document.Payments.FirstOrDefault();
            // With no payment, or a payment with no accepted amount, the accepted amount is 0. The
            // refund is then the negative of TotalPrice.
            var paymentRefund = document.GetRefundAmount(payment?.AcceptedAmountInCzk ?? 0.0m);
            return paymentRefund;
        }

        public static decimal GetRefundAmount(this ralsaLio.Models.Documents.SaleVoucher.Document document, decimal acceptedAmountInCzk)
        {
            // For example, 500 accepted against a TotalPrice of 432.50 gives 67.50. Paying less
            // than the total gives a negative result.
            return acceptedAmountInCzk - document.TotalPrice;
        }

        public static string ToPhString(this SaleVoucherType saleVoucherType)
        {
            // Only the three mapped types are present; any other value throws a
            // KeyNotFoundException.
            return SaleVoucherTypeDictionary[saleVoucherType];
        }
    }
}
