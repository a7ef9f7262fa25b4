using System;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Enums;

namespace Velsara.Calculations.Rounding.Services
{
    /// <summary>
    /// Rounds to a multiple of the precision. For example, precision 0.5 turns 2.3 into 2.5 with
    /// Regular rounding.
    /// </summary>
    public class NumberRoundingService
    {
        public NumberRoundingService()
        {
        }

        public decimal Round(decimal number, NumberRoundingInfo roundingInfo)
        {
            var roundingMethod = roundingInfo.RoundingMethod;
            var roundingPrecision = roundingInfo.RoundingPrecision;

            // A zero precision would cause a division by zero, so it is allowed only with
            // None.
            if (roundingMethod != RoundingMethod.None && roundingPrecision == decimal.Zero)
            {
                throw new ArgumentException($"Invalid rounding precision: '{roundingPrecision}'");
            }

            // Flipping the sign keeps the quotient positive. As a result Ceiling moves away from
            // zero and Floor moves toward it. For example, -2.35 at 0.1 gives Ceiling -2.4 and Floor -2.3.
            if (number < decimal.Zero)
            {
                // If the number is negative, values of precision have to be negative too
                roundingPrecision = -roundingPrecision;
            }

            switch (roundingMethod)
            {
                case RoundingMethod.Regular:
                    // Midpoints go away from zero. For example, 2.25 at 0.1 becomes 2.3.
                    return Math.Round(number / roundingPrecision, MidpointRounding.AwayFromZero) * roundingPrecision;
                case RoundingMethod.Ceiling:
                    return Math.Ceiling(number / roundingPrecision) * roundingPrecision;
                case RoundingMethod.Floor:
                    return Math.Floor(number / roundingPrecision) * roundingPrecision;
                case RoundingMethod.None:
                    return number;
                default:
                    throw new ArgumentException($"Unknown rounding method: '{roundingMethod}'.");
            }
        }
    }
}
