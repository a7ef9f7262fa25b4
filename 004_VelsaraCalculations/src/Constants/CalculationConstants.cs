namespace Velsara.Calculations.Constants
{
    /// <summary>
    /// These are the bounds that CheckMoneyRange checks results against.
    /// </summary>
    public static class CalculationConstants
    {
        /// <summary>
        /// What is the minimum money value
        /// </summary>
        public const decimal MoneyMinValue = -922337203685477.5808m;

        /// <summary>
        /// What is the maximum money value
        /// </summary>
        public const decimal MoneyMaxValue = 922337203685477.5807m;
    }
}
