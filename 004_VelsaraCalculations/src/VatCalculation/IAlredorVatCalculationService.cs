/*
 * Defines the locale-specific VAT service that the document calculation service delegates to.
 * InitializeCalculationMethod sets VatCalculationMethod, which CalculateVatFromPriceWithVat
 * depends on. CanUseVatCalculationMethod checks a method against a tax date, and both calculations
 * round with the settings passed in.
 */
using System;
using Velsara.Calculations.Interfaces;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;

namespace Velsara.Calculations.VatCalculation
{
    public interface IAlredorVatCalculationService
    {
        VatCalculationMethodEnum VatCalculationMethod { get; }

        void InitializeCalculationMethod(VatCalculationMethodDeterminingInfo info);

        bool CanUseVatCalculationMethod(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate);

        decimal CalculateVatFromPriceWithVat(decimal priceWithVat, IVatRate vatRate, NumberRoundingInfo roundingInfo);
        
        decimal CalculateVatFromPriceWithoutVat(decimal priceWithoutVat, IVatRate vatRate, NumberRoundingInfo roundingInfo);
    }
}
