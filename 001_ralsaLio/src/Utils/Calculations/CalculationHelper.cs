/*
 * Turns lists of tax base and VAT pairs into per-rate totals plus a document-level rounding
 * difference, and supplies the fixed VAT rate table and currency conversions. Rounding rules come
 * from the RoundingInfo of the DocumentCalculationService resolved from the container, so results
 * depend on the payment type last set on that shared service. Every per-rate and document sum goes
 * through TryGetSumOfAmounts, which turns overflow or an out-of-range money value into a false
 * result. GetDocumentAmounts passes that failure up as null, and CalculateDocumentAmounts turns it
 * into an exception.
 */
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Resources;
using System.Collections.Generic;
using System.Linq;
using static ralsaLio.Utils.Extensions.Extensions;

namespace ralsaLio.Utils.Calculations
{
    public static class CalculationHelper
    {
        /// <summary>
        /// Each coefficient equals rate/(100+rate) to four places, e.g. 21/121 ≈ 0.1736 and 10/110
        /// ≈ 0.0909.
        /// </summary>
        private const decimal ZeroVatRate = 0m;
        private const decimal ZeroVatRateCoefficient = 0m;
        private const decimal BaseVatRate = 21m;
        private const decimal BaseVatRateCoefficient = 0.1736m;
        private const decimal CutVatRate = 15m;
        private const decimal CutVatRateCoefficient = 0.1304m;
        private const decimal CutVatRate2 = 10m;
        private const decimal CutVatRate2Coefficient = 0.0909m;

        /// <summary>
        /// Converts each item with ToSumOfAmounts in enumeration order and hands the list to the
        /// overload below.
        /// </summary>
        public static DocumentAmounts CalculateDocumentAmounts(IEnumerable<IDocumentItem> documentItems)
        {
            var sumOfAmountsList = new List<SumOfAmounts>();
            foreach (var item in documentItems)
            {
                sumOfAmountsList.Add(item.ToSumOfAmounts());
            }

            return CalculateDocumentAmounts(sumOfAmountsList);
        }
        public static DocumentAmounts CalculateDocumentAmounts(List<SumOfAmounts> sumOfAmountsList)
        {
            // RoundingInfo is read on every call, so a change of payment type on the shared
            // service changes the document precision used here (1.00 for cash, 0.01 otherwise).
            var roundingInfo = ContainerProvider.Resolve<DocumentCalculationService>().RoundingInfo;

            var priceRounding = roundingInfo.GetAmountRounding();
            var vatRounding = roundingInfo.GetVatRounding();
            // The per-rate total of tax base plus VAT is rounded with the same amount settings as
            // the tax base.
            var totalAmountInVatRateRounding = roundingInfo.GetAmountRounding();
            var documentRounding = roundingInfo.GetDocumentRounding();

            var documentAmounts = GetDocumentAmounts(sumOfAmountsList, priceRounding, vatRounding, totalAmountInVatRateRounding, documentRounding);
            if (documentAmounts == null)
            {
                // GetDocumentAmounts returns null only when a sum overflows or leaves the money
                // range.
                throw new DocumentAmountsCalculationException();
            }

            return documentAmounts;
        }
        public static decimal CalculateTotalPrice(List<SumOfAmounts> priceAndVatValues)
        {
            decimal priceWithVat = default;
            // Null or empty input yields 0 before the service is even resolved.
            if (priceAndVatValues is null || priceAndVatValues.Any() is false)
            {
                return priceWithVat;
            }

            var roundingInfo = ContainerProvider.Resolve<DocumentCalculationService>().RoundingInfo;

            var amountRounding = roundingInfo.GetAmountRounding();
            var documentRounding = roundingInfo.GetDocumentRounding();

            var roundedSums = new List<decimal>();
            foreach (var item in priceAndVatValues)
            {
                // Each pair is rounded to the amount precision before summing, so the total can
                // differ from rounding the plain sum once.
                roundedSums.Add(amountRounding.Round(item.TaxBase + item.Vat));
            }

            // The success flag is discarded, so on overflow or an out-of-range result the method
            // returns -1, the failure value TryGetSumOfAmounts writes.
            _ = TryGetSumOfAmounts(roundedSums, documentRounding, out priceWithVat);

            return priceWithVat;
        }
        /// <summary>
        /// Groups rows by distinct VAT rate in first-seen order and adds one SumOfAmounts per rate;
        /// an empty list gives an empty result with Rounding 0.
        /// </summary>
        private static DocumentAmounts GetDocumentAmounts(List<SumOfAmounts> arrayOfPriceAndVatValues, Rounding priceRouding, Rounding vatRouding, Rounding totalAmountInVatRateRouding, Rounding documentRounding)
        {
            var documentAmounts = new DocumentAmounts();
            foreach (int rateVat in arrayOfPriceAndVatValues.Select(i => i.VatRate).Distinct())
            {
                var valuesWithSameVatRate = arrayOfPriceAndVatValues.Where(i => i.VatRate == rateVat).ToList();

                decimal priceTotal = decimal.MinusOne;
                decimal vatTotal = decimal.MinusOne;
                decimal priceWithVatTotal = decimal.MinusOne;
                // Tax bases and VAT are summed and rounded separately, then the two rounded totals
                // are added and rounded again to give the rate's total; any failed sum abandons
                // the whole calculation.
                if (!TryGetSumOfAmounts(valuesWithSameVatRate.Select(i => i.TaxBase), priceRouding, out priceTotal))
                {
                    return null;
                }
                if (!TryGetSumOfAmounts(valuesWithSameVatRate.Select(i => i.Vat), vatRouding, out vatTotal))
                {
                    return null;
                }
                if (!TryGetSumOfAmounts(new List<decimal>() { priceTotal, vatTotal }, totalAmountInVatRateRouding, out priceWithVatTotal))
                {
                    return null;
                }

                documentAmounts.Add(new SumOfAmounts()
                {
                    TaxBase = priceTotal,
                    VatRate = rateVat,
                    Vat = vatTotal,
                    TotalAmount = priceWithVatTotal
                });
            }

            // Document rounding example with cash precision 1.00: totals 120.40 and 15.35 sum to
            // 135.75, which rounds to 136.00, so Rounding becomes 0.25.
            var sums = documentAmounts.Select(s => s.TotalAmount).ToList();

            // If this final sum fails, the per-rate rows are still returned and Rounding keeps its
            // default 0.
            if (TryGetSumOfAmounts(sums, documentRounding, out decimal sumOfSums))
            {
                decimal rounding = sumOfSums - sums.Sum();
                if (rounding != decimal.Zero)
                {
                    documentAmounts.Rounding = rounding;
                }
            }

            return documentAmounts;
        }
        /// <summary>
        /// Returns false with result -1 on decimal overflow or when the rounded sum is not strictly
        /// inside the money range; an empty sequence gives 0, and an ArgumentException from Round
        /// is not caught here.
        /// </summary>
        private static bool TryGetSumOfAmounts(IEnumerable<decimal> amounts, Rounding rounding, out decimal result)
        {
            decimal sum;
            try
            {
                sum = amounts.Sum();
            }
            catch (System.OverflowException _)
            {
                result = decimal.MinusOne;
                return false;
            }

            result = rounding.Round(sum);

            if (!result.TestRangeMoney())
            {
                result = decimal.MinusOne;
                return false;
            }

            return true;
        }
        public static VatRateItem GetVatRateItem(int vatSortType)
        {
            var vatRateItems = VatRateItems();
            // A new list is built on each call, and an unknown sort number gives null.
            var vatRateItem = vatRateItems.FirstOrDefault(i => i.VatSort == vatSortType);
            return vatRateItem;
        }
        public static IEnumerable<VatRateItem> VatRateItems()
        {
            // Sort numbers 1, 2, 3 and 0 select the 21, 15, 10 and 0 percent rates.
            return new List<VatRateItem>
            {
                new VatRateItem(Strings.CodeForHighVatRateItem, Strings.NameForHighVatRateItem, 1, BaseVatRate, BaseVatRateCoefficient),
                new VatRateItem(Strings.CodeForLowVatRateItem, Strings.NameForLowVatRateItem, 2, CutVatRate, CutVatRateCoefficient),
                new VatRateItem(Strings.CodeForThirdVatRateItem, Strings.NameForThirdVatRateItem, 3, CutVatRate2, CutVatRate2Coefficient),
                new VatRateItem(Strings.CodeForZeroVatRateItem, Strings.NameForZeroVatRateItem, 0, ZeroVatRate, ZeroVatRateCoefficient)
            };
        }
        public static decimal CalculateAmountFromForeignCurrency(decimal amount, decimal exchangeRate, decimal exchangeRateAmount)
        {
            var roundingInfo = ContainerProvider.Resolve<DocumentCalculationService>().RoundingInfo;
            var rounding = roundingInfo.GetAmountRounding();

            // Example: 10 at rate 25.5 per 1 unit gives 255.00; an exchangeRateAmount of 0 throws
            // DivideByZeroException.
            return rounding.Round(amount * (exchangeRate / exchangeRateAmount));
        }
        public static decimal CalculateAmountInForeignCurrency(decimal amount, decimal exchangeRate, decimal exchangeRateAmount)
        {
            // Uses a fixed ceiling to 0.01 instead of the service settings: 100 at rate 25.5 per 1
            // unit is 3.9215… and returns 3.93, and a negative result rounds away from zero.
            var rounding = new Rounding(Velsara.Calculations.Rounding.Enums.RoundingMethod.Ceiling, 0.01m);
            return rounding.Round((amount / exchangeRate) * exchangeRateAmount);
        }
    }
}
