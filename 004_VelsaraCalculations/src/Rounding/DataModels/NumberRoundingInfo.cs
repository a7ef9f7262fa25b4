using Velsara.Calculations.Rounding.Enums;

namespace Velsara.Calculations.Rounding.DataModels
{
    /// <summary>
    /// The precision is the step to round to, such as 0.01 or 0.5. It must be nonzero unless the
    /// method is None.
    /// </summary>
    public class NumberRoundingInfo
    {
        public RoundingMethod RoundingMethod { get; set; }

        public decimal RoundingPrecision { get; set; }

        public NumberRoundingInfo(RoundingMethod roundingMethod, decimal roundingPrecision)
        {
            this.RoundingMethod = roundingMethod;
            this.RoundingPrecision = roundingPrecision;
        }
    }
}
