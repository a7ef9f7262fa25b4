/*
 * Holds the VAT computations shared by the locales. Subclasses decide which calculation method a
 * document may use and which one to pick otherwise. InitializeCalculationMethod stores the chosen
 * method and CalculateVatFromPriceWithVat dispatches on it, so initialization must come first. VAT
 * from a price without VAT does not depend on the method, and every result is rounded with the
 * settings the caller passes.
 */
using System;
using Velsara.Calculations.Interfaces;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Services;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;
using Velsara.Common.Util;

namespace Velsara.Calculations.VatCalculation
{
    public abstract class AlredorVatCalculationServiceBase : IAlredorVatCalculationService
    {
        private readonly NumberRoundingService roundingService;

        public VatCalculationMethodEnum VatCalculationMethod { get; private set; }

        public AlredorVatCalculationServiceBase()
        {
            this.roundingService = AlredorDependencyContainerProvider.Container.Resolve<NumberRoundingService>();
        }

        public void InitializeCalculationMethod(VatCalculationMethodDeterminingInfo info)
        {
            // The requested method is kept when the subclass accepts it for the tax date.
            // Otherwise the subclass picks one, which can throw.
            this.VatCalculationMethod = CanUseVatCalculationMethod(info.VatCalculationMethod, info.DocumentTaxDate)
                ? info.VatCalculationMethod
                : this.DetermineCalculationMethod(info);
        }

        public abstract bool CanUseVatCalculationMethod(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate);

        protected abstract VatCalculationMethodEnum DetermineCalculationMethod(VatCalculationMethodDeterminingInfo info);

        public decimal CalculateVatFromPriceWithVat(decimal priceWithVat, IVatRate vatRate, NumberRoundingInfo roundingInfo)
        {
            switch (this.VatCalculationMethod)
            {
                case VatCalculationMethodEnum.RoundedCoefficient:
                    return this.CalculateVatFromPriceWithVatWithUsingRoundedCoefficient(priceWithVat, vatRate, roundingInfo);
                case VatCalculationMethodEnum.ExactCoefficient:
                    return this.CalculateVatFromPriceWithVatWithUsingExactCoefficient(priceWithVat, vatRate, roundingInfo);
                default:
                    // Reached while the method is still Unknown, that is before
                    // InitializeCalculationMethod has run.
                    throw new Exception($"Unsupported VAT calculation method: {this.VatCalculationMethod:G}");
            }
        }

        protected decimal CalculateVatFromPriceWithVatWithUsingRoundedCoefficient(decimal priceWithVat, IVatRate vatRate, NumberRoundingInfo roundingInfo)
        {
            // Multiplies by the rate's stored Coefficient instead of deriving it from the tariff.
            var roundedVatFromSavedPriceAsDecimal = priceWithVat * vatRate.Coefficient;
            return roundingService.Round(roundedVatFromSavedPriceAsDecimal, roundingInfo);
        }

        protected decimal CalculateVatFromPriceWithVatWithUsingExactCoefficient(decimal priceWithVat, IVatRate vatRate, NumberRoundingInfo roundingInfo)
        {
            // This is the VAT share of a gross price. Tariff 21 gives 21/121, so a price of 121
            // yields VAT 21 before rounding.
            var vatCoefficientMultiplier = vatRate.VatTariff / (100 + vatRate.VatTariff);
            var roundedVatFromSavedPriceAsDecimal = priceWithVat * vatCoefficientMultiplier;
            return roundingService.Round(roundedVatFromSavedPriceAsDecimal, roundingInfo);
        }

        public decimal CalculateVatFromPriceWithoutVat(decimal priceWithoutVat, IVatRate vatRate, NumberRoundingInfo roundingInfo)
        {
            // The tariff is a percentage, so 21 on a price of 100 gives 21 before rounding.
            var roundedVatFromSavedPriceAsDecimal = priceWithoutVat * (vatRate.VatTariff / 100);
            return roundingService.Round(roundedVatFromSavedPriceAsDecimal, roundingInfo);
        }
    }
}
