namespace Velsara.Calculations.VatCalculation.Constants
{
    /// <summary>
    /// Zero is Unknown, so a default value is never used for calculation.
    /// </summary>
    public enum VatCalculationMethodEnum
    {
        /// <summary>
        /// Uninitialized Vat method
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Vat is calculated using rounded coefficient
        /// </summary>
        RoundedCoefficient = 1,

        /// <summary>
        /// Vat is calculated using exact coefficient
        /// </summary>
        ExactCoefficient = 2
    }
}
