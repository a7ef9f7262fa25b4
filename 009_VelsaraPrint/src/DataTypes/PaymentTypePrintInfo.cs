/*
 * Carries one payment's data for printing: its name and code, the amount received, and the
 * home-currency amount with an optional exchange rate and rate quantity.
 */
namespace Velsara.Print.DataTypes
{
   public class PaymentTypePrintInfo
   {
      public string Name { get; set; }

      public string Code { get; set; }

      public decimal ReceivedAmount { get; set; }

      public decimal ReceivedAmountInHomeCurrency { get; set; }

      public decimal? ExchangeRate { get; set; }

      public int? ExchangeRateQuantity { get; set; }
   }
}
