namespace Velsara.Pdf.Model
{
    /// <summary>
    /// One payment of a sale voucher as printed: way of payment and amount received.
    /// </summary>
    public class SaleVoucherPaymentTypePdfInfo
    {
        /// <summary>
        /// Code of the payment type (cash, foreignCurrency, ...).
        /// </summary>
        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Amount received in the payment's currency.
        /// </summary>
        public decimal ReceivedAmount { get; set; }

        public decimal ReceivedAmountInHomeCurrency { get; set; }

        public decimal ExchangeRate { get; set; }

        /// <summary>
        /// Number of currency units the exchange rate is given for; null for the home currency.
        /// </summary>
        public int? ExchangeRateQuantity { get; set; }
    }
}
