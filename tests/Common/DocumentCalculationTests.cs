/*
 * Checks the document calculation service resolved after a locale's registration. The tests cover
 * prices from unit price and quantity, the split of a price into tax base and VAT for each rate,
 * the rounding of the document total, the error for a price out of range, and the rejection of a
 * locale that has no registration. Each calculation test sets the rounding through
 * InitializeRounding before it calculates anything.
 */
using System;
using Velsara.Calculations;
using Velsara.Calculations.Constants;
using Velsara.Calculations.DocumentCalculation;
using Velsara.Calculations.Interfaces;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Enums;
using Velsara.Calculations.Rounding.Services;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Util;
using Xunit;

namespace ralsaLio.Tests.Common
{
    [Collection(AlredorContainerCollection.Name)]
    public class DocumentCalculationTests
    {
        /// <summary>
        /// A minimal IVatRate with no validity dates; each test sets the rate type, tariff and
        /// coefficient by hand.
        /// </summary>
        private class VatRate : IVatRate
        {
            public DateTime? ValidFrom => null;

            public DateTime? ValidTo => null;

            public VatRateTypeEnum VatRateType { get; set; }

            public decimal VatTariff { get; set; }

            public decimal Coefficient { get; set; }
        }

        /// <summary>
        /// The document asks for the rounded coefficient on a 2024 tax date: the Czech service must
        /// switch to the exact coefficient, the Slovak one keeps the rounded coefficient.
        /// </summary>
        [Theory]
        [InlineData(AlredorApplicationLocaleEnum.Czech, 173.55, 826.45)]
        [InlineData(AlredorApplicationLocaleEnum.Slovak, 173.60, 826.40)]
        public void CalculatesDocumentWithTwoVatRates(AlredorApplicationLocaleEnum locale, decimal basicVat, decimal basicTaxBase)
        {
            AlredorCalculationInitialization.RegisterTypesToDependencyInjectionContainer(locale);
            var service = AlredorDependencyContainerProvider.Container.Resolve<AlredorDocumentCalculationService>();
            // Cents rounding is shared by unit price, discount, amount and VAT; quantity keeps
            // three decimals and the total keeps whole units.
            var cents = new NumberRoundingInfo(RoundingMethod.Regular, 0.01m);
            var rounding = new AlredorDocumentRoundingInfo
            {
                QuantityRoundingInfo = new NumberRoundingInfo(RoundingMethod.Regular, 0.001m),
                UnitPriceRoundingInfo = cents,
                DiscountPercentageRoundingInfo = cents,
                AmountRoundingInfo = cents,
                VatRoundingInfo = cents,
                DocumentTotalAmountInHomeCurrencyRoundingInfo = new NumberRoundingInfo(RoundingMethod.Regular, 1m),
            };
            service.InitializeRounding(rounding);
            service.InitializeVatCalculationMethod(
                VatCalculationMethodDeterminingInfo.Create(VatCalculationMethodEnum.RoundedCoefficient, new DateTime(2024, 6, 1)));
            var basicRate = new VatRate { VatRateType = VatRateTypeEnum.BasicVatRate, VatTariff = 21m, Coefficient = 0.1736m };
            var reducedRate = new VatRate { VatRateType = VatRateTypeEnum.FirstReducedVatRate, VatTariff = 12m, Coefficient = 0.1071m };

            // 100 × 10 with no discount gives exactly 1000.
            var basicPrice = service.CalculatePriceFromUnitPriceAndQuantity(100m, 10m, 0m);
            // The unit price 12.345 is rounded to 12.35 before it is multiplied.
            var reducedPrice = service.CalculatePriceFromUnitPriceAndQuantity(12.345m, 3m, 0m);
            // Czech row: 1000 × 21 / 121 = 173.553…, rounded to 173.55, base 1000 − 173.55 =
            // 826.45. Slovak row: 1000 × 0.1736 = 173.60, base 826.40.
            var basic = service.CalculateTaxBaseAndVatFromPrice(basicPrice.Value, basicRate, true);
            // For 37.05 both ways agree: 37.05 × 0.1071 = 3.968… and 37.05 × 12 / 112 = 3.969…
            // both round to 3.97. So the same expectation holds for either locale, with base 37.05
            // − 3.97 = 33.08.
            var reduced = service.CalculateTaxBaseAndVatFromPrice(reducedPrice.Value, reducedRate, true);
            // 1000 + 37.05 = 1037.05, rounded to whole units by the document-total setting, gives
            // 1037.
            var total = AlredorDependencyContainerProvider.Container.Resolve<NumberRoundingService>()
                .Round(basicPrice.Value + reducedPrice.Value, rounding.DocumentTotalAmountInHomeCurrencyRoundingInfo);

            // Every result is checked for IsOk before its value is compared.
            Assert.True(basicPrice.IsOk && reducedPrice.IsOk && basic.IsOk && reduced.IsOk);
            Assert.Equal(1000m, basicPrice.Value);
            Assert.Equal(37.05m, reducedPrice.Value);
            Assert.Equal((basicVat, basicTaxBase), (basic.Value.Vat, basic.Value.TaxBase));
            Assert.Equal((3.97m, 33.08m), (reduced.Value.Vat, reduced.Value.TaxBase));
            Assert.Equal(1037m, total);
        }

        [Fact]
        public void PriceOutsideMoneyRangeIsAnError()
        {
            AlredorCalculationInitialization.RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum.Czech);
            var service = AlredorDependencyContainerProvider.Container.Resolve<AlredorDocumentCalculationService>();
            // With no rounding anywhere, only the range decides the outcome for the unrounded
            // product.
            var noRounding = new NumberRoundingInfo(RoundingMethod.None, 0m);
            service.InitializeRounding(new AlredorDocumentRoundingInfo
            {
                QuantityRoundingInfo = noRounding,
                UnitPriceRoundingInfo = noRounding,
                DiscountPercentageRoundingInfo = noRounding,
                AmountRoundingInfo = noRounding,
            });

            // MoneyMaxValue × 2 lies beyond the money range, so the result fails and carries 0
            // instead of the product.
            var result = service.CalculatePriceFromUnitPriceAndQuantity(CalculationConstants.MoneyMaxValue, 2m, 0m);

            Assert.False(result.IsOk);
            Assert.Equal(0m, result.Value);
        }

        [Theory]
        [InlineData(AlredorApplicationLocaleEnum.English)]
        public void UnknownLocaleIsRejected(AlredorApplicationLocaleEnum locale)
        {
            // English gets no calculation registration here; the test requires exactly
            // System.Exception.
            Assert.Throws<Exception>(() => AlredorCalculationInitialization.RegisterTypesToDependencyInjectionContainer(locale));
        }
    }
}
