/*
 * Groups the rounding settings for each kind of document value. The document calculation service
 * reads the quantity, unit price, discount, amount and VAT entries, and a null entry fails when it
 * is rounded.
 */
namespace Velsara.Calculations.Rounding.DataModels
{
    public class AlredorDocumentRoundingInfo
    {
        public NumberRoundingInfo QuantityRoundingInfo { get; set; }

        public NumberRoundingInfo UnitPriceRoundingInfo { get; set; }

        public NumberRoundingInfo DiscountPercentageRoundingInfo { get; set; }

        public NumberRoundingInfo AmountRoundingInfo { get; set; }

        public NumberRoundingInfo VatRoundingInfo { get; set; }

        public NumberRoundingInfo DocumentTotalAmountInHomeCurrencyRoundingInfo { get; set; }

        public NumberRoundingInfo DocumentTotalAmountInForeignCurrencyRoundingInfo { get; set; }

        public NumberRoundingInfo VatSumRoundingInfo { get; set; }
    }
}
