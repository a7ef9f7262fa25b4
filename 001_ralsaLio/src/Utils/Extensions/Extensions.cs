/*
 * Range checks for money, quantity and discount values, plus getters that build a Rounding from
 * each method and precision pair of a RoundingInfo.
 */
using System.ComponentModel.DataAnnotations;
using ralsaLio.Utils.Calculations;

namespace ralsaLio.Utils.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Both bounds are exclusive, so a value equal to either limit fails.
        /// </summary>
        public static bool TestRange(this decimal numberToCheck, decimal bottom, decimal top)
        {
            return numberToCheck > bottom && numberToCheck < top;
        }

        public static bool TestRangeMoney(this decimal numberToCheck)
        {
            // Example: 922337203685477.5807 itself is rejected, and CalculationHelper treats such
            // a sum as a failed calculation.
            return numberToCheck.TestRange(-922337203685477.5808m, 922337203685477.5807m);
        }

        public static bool TestRangeQuantity(this decimal numberToCheck)
        {
            // DocumentCalculationService uses this check after recalculating an item whose
            // quantity changed.
            return numberToCheck.TestRange(-999999999999999999.9999999999m, 999999999999999999.9999999999m);
        }

        public static bool TestRangeDiscountPercentage(this decimal numberToCheck)
        {
            return numberToCheck.TestRange(-999999999999999999.99m, 999999999999999999.99m);
        }

        /// <summary>
        /// Each getter returns a fresh Rounding holding copied values, so later changes to
        /// roundingInfo do not affect it.
        /// </summary>
        public static Rounding GetQuantityRounding(this RoundingInfo roundingInfo)
        {
            return new Rounding(roundingInfo.RoundingMethodForQuantity, roundingInfo.PrecisionForQuantity);
        }

        public static Rounding GetUnitPriceRounding(this RoundingInfo roundingInfo)
        {
            return new Rounding(roundingInfo.RoundingMethodForUnitPrice, roundingInfo.PrecisionForUnitPrice);
        }

        public static Rounding GetDiscountPercentageRounding(this RoundingInfo roundingInfo)
        {
            return new Rounding(roundingInfo.RoundingMethodForDiscountPercentage, roundingInfo.PrecisionForDiscountPercentage);
        }

        public static Rounding GetAmountRounding(this RoundingInfo roundingInfo)
        {
            return new Rounding(roundingInfo.RoundingMethodForAmount, roundingInfo.PrecisionForAmount);
        }

        public static Rounding GetVatRounding(this RoundingInfo roundingInfo)
        {
            return new Rounding(roundingInfo.RoundingMethodForVat, roundingInfo.PrecisionForVat);
        }

        public static Rounding GetDocumentRounding(this RoundingInfo roundingInfo)
        {
            // When the RoundingInfo comes from DocumentCalculationService, the precision here is
            // 1.00 for cash payment and 0.01 otherwise.
            return new Rounding(roundingInfo.RoundingMethodForDocument, roundingInfo.PrecisionForDocument);
        }
    }
}
