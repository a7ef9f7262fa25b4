/*
 * Chooses a document's rounding mode from its payments. The first payment's type is used; if there
 * is none, the default sale-voucher payment method from the container-resolved
 * PaymentMethodService is used. If neither gives a type, rounding falls to None.
 */
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.Models.Documents.Extensions
{
    public static class DocumentWithMultiplePaymentsExtensions
    {
        public static void SetDocumentRoundingByPayments(this IDocumentWithMultiplePayments document)
        {
            var paymentType = document.Payments?.FirstOrDefault()?.PaymentType;
            // The fallback applies when Payments is null or empty, or when the first payment has
            // no type.
            var paymentTypeOrDefault = paymentType ?? ContainerProvider.Resolve<PaymentMethodService>().GetSaleVoucherDefaultPaymentMethod()?.PaymentType;

            if (paymentTypeOrDefault.HasValue)
            {
                document.RoundingDocument = PaymentMethodHelper.GetRoundingDocumentTypeByPaymentType(paymentTypeOrDefault.Value);
            }
            else
            {
                document.RoundingDocument = RoundingDocumentType.None;
            }
        }
    }
}
