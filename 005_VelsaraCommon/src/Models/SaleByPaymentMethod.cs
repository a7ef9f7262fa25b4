namespace Velsara.Common.Models
{
    /// <summary>
    /// Amount taken by one payment method.
    /// </summary>
    public class SaleByPaymentMethod
    {
        public string PaymentMethodName { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Units of the payment (foreign currency or tickets); null for other methods.
        /// </summary>
        public decimal? NumberOfUnits { get; set; }
    }
}
