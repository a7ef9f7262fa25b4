/*
 * Calculates line amounts and splits a price into tax base and VAT. Each input and result is
 * rounded by NumberRoundingService with the settings in DocumentRoundingInfo, and the VAT part
 * goes to the locale-specific IAlredorVatCalculationService. InitializeRounding must be called
 * before any calculation, because the rounding properties dereference that object.
 * InitializeVatCalculationMethod must be called before VAT is taken from a price that includes
 * VAT.
 */
using System;
using Velsara.Calculations.Constants;
using Velsara.Calculations.DataModels;
using Velsara.Calculations.Interfaces;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Services;
using Velsara.Calculations.VatCalculation;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;
using Velsara.Common.Util;

namespace Velsara.Calculations.DocumentCalculation
{
    public class AlredorDocumentCalculationService
    {
        private readonly NumberRoundingService roundingService;

        private readonly IAlredorVatCalculationService alredorVatCalculationService;

        /// <summary>
        /// Set only by InitializeRounding. The five properties below read their settings from it on
        /// each access, so replacing it affects later calls.
        /// </summary>
        private AlredorDocumentRoundingInfo DocumentRoundingInfo { get; set; }

        private NumberRoundingInfo QuantityRoundingInfo => DocumentRoundingInfo.QuantityRoundingInfo;

        private NumberRoundingInfo DiscountPercentageRoundingInfo => DocumentRoundingInfo.DiscountPercentageRoundingInfo;

        private NumberRoundingInfo UnitPriceRoundingInfo => DocumentRoundingInfo.UnitPriceRoundingInfo;

        private NumberRoundingInfo AmountRoundingInfo => DocumentRoundingInfo.AmountRoundingInfo;

        private NumberRoundingInfo VatRoundingInfo => DocumentRoundingInfo.VatRoundingInfo;

        public VatCalculationMethodEnum VatCalculationMethod => this.alredorVatCalculationService.VatCalculationMethod;

        public AlredorDocumentCalculationService()
        {
            roundingService = AlredorDependencyContainerProvider.Container.Resolve<NumberRoundingService>();
            alredorVatCalculationService = AlredorDependencyContainerProvider.Container.Resolve<IAlredorVatCalculationService>();
        }

        public void InitializeRounding(AlredorDocumentRoundingInfo documentRoundingInfo)
        {
            this.DocumentRoundingInfo = documentRoundingInfo;
        }

        public void InitializeVatCalculationMethod(VatCalculationMethodDeterminingInfo parameters)
        {
            this.alredorVatCalculationService.InitializeCalculationMethod(parameters);
        }

        /// <summary>
        /// Rounds quantity, unit price and discount, each with its own settings, then multiplies
        /// them, applies the discount and rounds the result as an amount. For example, quantity 3,
        /// unit price 12.50 and discount 10 give 37.50 minus 3.75, which is 33.75 before amount
        /// rounding. Overflow gives an error carrying -1.
        /// </summary>
        public CommonOperationResult<decimal> CalculatePriceFromUnitPriceAndQuantity(decimal unitPrice, decimal quantity, decimal discount)
        {
            try
            {
                quantity = roundingService.Round(quantity, QuantityRoundingInfo);
                unitPrice = roundingService.Round(unitPrice, UnitPriceRoundingInfo);
                discount = roundingService.Round(discount, DiscountPercentageRoundingInfo);

                var price = quantity * unitPrice;
                if (discount != decimal.Zero)
                {
                    // The discount is a percentage, so 10 removes a tenth of the price and a
                    // negative value raises it.
                    price -= price * (discount / 100);
                }

                price = roundingService.Round(price, AmountRoundingInfo);

                // A result that fits in decimal can still fall outside the money bounds. Such a
                // result becomes an error with value 0.
                return CheckMoneyRange(price);
            }
            catch (OverflowException)
            {
                return CommonOperationResult.ErrorWithValue("Overflow occurred.", -1m);
            }
        }

        public CommonOperationResult<TaxBaseAndVat> CalculateTaxBaseAndVatFromPrice(decimal price, IVatRate vatRate,
            bool isVatIncluded)
        {
            var taxBaseAndVat = new TaxBaseAndVat();
            try
            {
                // A missing rate or a zero tariff means no VAT, so the whole price, rounded as an
                // amount, becomes the tax base.
                if (vatRate == null || vatRate.VatTariff == decimal.Zero)
                {
                    taxBaseAndVat.Vat = decimal.Zero;
                    taxBaseAndVat.TaxBase = roundingService.Round(price, AmountRoundingInfo);
                }
                else
                {
                    taxBaseAndVat.Vat = CalculateVatFromPrice(price, vatRate, isVatIncluded);
                    // The tax base comes from the already rounded VAT. For example, at 121 with
                    // tariff 21, the exact coefficient and 0.01 rounding, the VAT is 21 and the
                    // base is 100.
                    taxBaseAndVat.TaxBase = CalculateTaxBaseFromPriceAndVat(price, taxBaseAndVat.Vat, isVatIncluded);
                }

                return CommonOperationResult.OkWithValue(taxBaseAndVat);
            }
            catch (OverflowException e)
            {
                // Both parts are zeroed, so the error result does not carry a partly filled value.
                taxBaseAndVat.Vat = decimal.Zero;
                taxBaseAndVat.TaxBase = decimal.Zero;
                return CommonOperationResult.ErrorWithValue("Overflow occurred.", e, taxBaseAndVat);
            }
        }


        /// <summary>
        /// Calculates tax base from given price with vat included
        /// </summary>
        /// <param name="priceWithVat">Price with vat included</param>
        /// <param name="vatRate">Given vat rate information</param>
        public decimal CalculateTaxBaseFromPriceWithVat(decimal priceWithVat, IVatRate vatRate)
        {
            var vatFromPriceWithVat = this.CalculateVatFromPrice(priceWithVat, vatRate, true);
            return this.CalculateTaxBaseFromPriceAndVat(priceWithVat, vatFromPriceWithVat, true);
        }

        public decimal CalculateVatFromPrice(decimal price, IVatRate vatRate, bool isVatIncluded)
        {
            // Uses the document's VAT rounding settings. The overload below lets a caller pass
            // other settings.
            return CalculateVatFromPrice(price, vatRate, isVatIncluded, VatRoundingInfo);
        }

        public decimal CalculateVatFromPrice(decimal price, IVatRate vatRate, bool isVatIncluded, NumberRoundingInfo roundingInfo)
        {
            // Without VAT included, the tariff applies to the price directly. With VAT included,
            // the result depends on the service's current calculation method.
            if (!isVatIncluded)
            {
                return alredorVatCalculationService.CalculateVatFromPriceWithoutVat(price, vatRate, roundingInfo);
            }

            return alredorVatCalculationService.CalculateVatFromPriceWithVat(price, vatRate, roundingInfo);
        }

        public decimal CalculateTaxBaseFromPriceAndVat(decimal price, decimal vat, bool isVatIncluded)
        {
            return CalculateTaxBaseFromPriceAndVat(price, vat, isVatIncluded, AmountRoundingInfo);
        }

        public decimal CalculateTaxBaseFromPriceAndVat(decimal price, decimal vat, bool isVatIncluded, NumberRoundingInfo roundingInfo)
        {
            // When VAT is not included, the price already is the tax base and is only rounded, and
            // vat is ignored.
            var taxBase = isVatIncluded ? price - vat : price;
            return roundingService.Round(taxBase, roundingInfo);
        }
        
        private CommonOperationResult<decimal> CheckMoneyRange(decimal amount)
        {
            // Both bounds are exclusive, so an amount exactly equal to MoneyMinValue or
            // MoneyMaxValue is rejected.
            if (amount > CalculationConstants.MoneyMinValue && amount < CalculationConstants.MoneyMaxValue)
            {
                return CommonOperationResult.OkWithValue(amount);
            }

            return CommonOperationResult.ErrorWithValue("Money amount is out of supported bounds.", 0m);
        }
    }
}
