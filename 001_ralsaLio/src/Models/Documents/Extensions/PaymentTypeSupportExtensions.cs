/*
 * Sets rounding on a separate roundable object from a payment type. A cash type gives Math2One;
 * any other type, or a missing type, gives None.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;

namespace ralsaLio.Models.Documents.Extensions
{
    public static class PaymentTypeSupportExtensions
    {
        public static void UpdateDocumentRoundingByPaymentMethod(this IPaymentTypeSupport paymentTypeSupport, IRoundable roundable)
        {
            bool isCashPaymentType = paymentTypeSupport.PaymentType.HasValue && PaymentMethodHelper.IsCashPaymentType(paymentTypeSupport.PaymentType.Value);
            roundable.RoundingDocument = isCashPaymentType ? RoundingDocumentType.Math2One : RoundingDocumentType.None;
        }
    }
}
