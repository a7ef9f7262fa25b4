/*
 * Treats a payment identifier as set when either its PaymentMethodId or its PaymentMethodPhId has
 * a value.
 */
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Models.Extensions
{
    public static class PaymentIdentifierExtensions
    {
        public static bool IsSet(this IPaymentIdentifier paymentIdentifier)
        {
            return paymentIdentifier.PaymentMethodId != null || paymentIdentifier.PaymentMethodPhId != null;
        }
    }
}
