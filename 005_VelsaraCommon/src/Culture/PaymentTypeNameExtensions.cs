using Velsara.Common.Resources;

namespace Velsara.Common.Culture
{
    public static class PaymentTypeNameExtensions
    {
        /// <summary>
        /// Name of the payment type with the given code (cash, transfer, creditCard, ...) in the
        /// current UI culture; null for an unknown code.
        /// </summary>
        public static string GetLocalizedPaymentTypeName(this string paymentTypeCode)
        {
            return PaymentTypeNames.ResourceManager.GetString(paymentTypeCode);
        }
    }
}
