/*
 * Holds a rounding method and precision for each kind of value a document calculation touches:
 * quantity, unit price, discount percentage, amount, VAT and document total. The Extensions
 * getters turn each pair into a Rounding for CalculationHelper. ToAlredorDocumentRoundingInfo
 * copies the same pairs into the library's rounding model.
 */
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Enums;

namespace ralsaLio.Utils.Calculations
{
    public class RoundingInfo
    {
        public RoundingMethod RoundingMethodForQuantity { get; set; }
        public decimal PrecisionForQuantity { get; set; }
        public RoundingMethod RoundingMethodForUnitPrice { get; set; }
        public decimal PrecisionForUnitPrice { get; set; }
        public RoundingMethod RoundingMethodForDiscountPercentage { get; set; }
        public decimal PrecisionForDiscountPercentage { get; set; }
        public RoundingMethod RoundingMethodForAmount { get; set; }
        public decimal PrecisionForAmount { get; set; }
        public RoundingMethod RoundingMethodForVat { get; set; }
        public decimal PrecisionForVat { get; set; }
        public RoundingMethod RoundingMethodForDocument { get; set; }
        public decimal PrecisionForDocument { get; set; }

        /// <summary>
        /// Foreign-currency document totals and the VAT sum reuse the amount settings rather than
        /// the document or VAT ones, so only the home-currency total gets the cash document
        /// precision of 1.00.
        /// </summary>
        public AlredorDocumentRoundingInfo ToAlredorDocumentRoundingInfo()
        {
            return new AlredorDocumentRoundingInfo
            {
                AmountRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForAmount), PrecisionForAmount),
                DiscountPercentageRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForDiscountPercentage), PrecisionForDiscountPercentage),
                DocumentTotalAmountInHomeCurrencyRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForDocument), PrecisionForDocument),
                DocumentTotalAmountInForeignCurrencyRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForAmount), PrecisionForAmount),
                QuantityRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForQuantity), PrecisionForQuantity),
                UnitPriceRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForUnitPrice), PrecisionForUnitPrice),
                VatRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForVat), PrecisionForVat),
                VatSumRoundingInfo = new NumberRoundingInfo(GetAlredorRoundingMethod(RoundingMethodForAmount), PrecisionForAmount)
            };
        }

        /// <summary>
        /// Both sides use the same enum type, so the value passes through unchanged.
        /// </summary>
        RoundingMethod GetAlredorRoundingMethod(RoundingMethod roundingMethod)
        {
            return roundingMethod;
        }
    }
}
