/*
 * Finds the payment method that an identifier refers to, matching on Id first and on PhId only
 * when there is no Id.
 */
using ralsaLio.Models.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Extensions
{
    public static class PaymentMethodIdentifierExtensions
    {
        /// <summary>
        /// Returns first payment method by payment identifier
        /// </summary>
        /// <typeparam name="TPaymentMethod"></typeparam>
        /// <param name="paymentMethods"></param>
        /// <param name="paymentIdentifier"></param>
        /// <returns></returns> 
        public static TPaymentMethod FirstOrDefaultByPaymentIdentifier<TPaymentMethod>(this IEnumerable<TPaymentMethod> paymentMethods,
            IPaymentIdentifier paymentIdentifier) where TPaymentMethod: IPaymentMethodIdentifier
        {
            // PaymentMethodPhId is used only when PaymentMethodId is null. If an Id is set but
            // matches nothing, the result is default and PhId is not tried. An empty list gives
            // default in both cases.
            if (paymentIdentifier.PaymentMethodId is null)
            {
                return paymentMethods.FirstOrDefault(pm => pm.PhId == paymentIdentifier.PaymentMethodPhId);
            }
            else
            {
                return paymentMethods.FirstOrDefault(pm => pm.Id == paymentIdentifier.PaymentMethodId.Value);
            }
        }
    }
}
