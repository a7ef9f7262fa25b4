/*
 * Paired decimal bounds for money, quantity and discount percentage values, each pair with its own
 * number of decimal places: four, ten and two.
 */
namespace ralsaLio.Constants
{
    public class CalculationConstants
    {
        /// <summary>
        /// Unlike the other pairs, this minimum lies one ten-thousandth further from zero than the
        /// maximum.
        /// </summary>
        public const decimal RangeMoneyMin = -922337203685477.5808m;
        public const decimal RangeMoneyMax = 922337203685477.5807m;

        public const decimal RangeQuantityMin = -999999999999999999.9999999999m;
        public const decimal RangeQuantityMax = 999999999999999999.9999999999m;

        public const decimal RangeDiscountPercentageMin = -999999999999999999.99m;
        public const decimal RangeDiscountPercentageMax = 999999999999999999.99m;
    }
}
