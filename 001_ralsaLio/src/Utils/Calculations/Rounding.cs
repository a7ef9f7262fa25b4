/*
 * Rounds decimals to a multiple of a precision with one of three methods, or passes them through
 * unchanged with None. For negative numbers the sign of the precision is flipped, so Ceiling moves
 * away from zero and Floor toward zero on both sides. For example, -3.9215 with Ceiling at 0.01
 * gives -3.93.
 */
using Velsara.Calculations.Rounding.Enums;
using System;

namespace ralsaLio.Utils.Calculations
{
    public class Rounding
    {
        public static readonly decimal DefaultPrecision = 0.01M;
        /// <summary>
        /// None with precision 0 is the only allowed zero-precision combination.
        /// </summary>
        public static readonly Rounding NoRounding = new Rounding(RoundingMethod.None, 0M);

        public RoundingMethod RoundingMethod
        {
            get;
            private set;
        }
        public decimal RoundingPrecision
        {
            get;
            private set;
        }

        public Rounding() : this(RoundingMethod.Regular, DefaultPrecision)
        {
        }

        public Rounding(RoundingMethod method, decimal precision)
        {
            RoundingMethod = method;
            RoundingPrecision = precision;
        }
        public decimal Round(decimal number)
        {
            return Round(number, RoundingMethod, RoundingPrecision);
        }

        public static decimal Round(decimal number, RoundingMethod method, decimal precision)
        {
            // A zero precision with any other method would divide by zero, so it is rejected up
            // front.
            if (method != RoundingMethod.None && precision == 0M)
            {
                throw new ArgumentException(string.Format("Invalid rounding precision: '{0}'", precision));
            }

            if (number < 0M)
            {
                precision = -precision;
            }

            switch (method)
            {
                case RoundingMethod.Regular:
                    // Midpoints go away from zero: 2.345 at 0.01 becomes 2.35, and -2.345 becomes
                    // -2.35.
                    return Math.Round(number / precision, MidpointRounding.AwayFromZero) * precision;
                case RoundingMethod.Ceiling:
                    return Math.Ceiling(number / precision) * precision;
                case RoundingMethod.Floor:
                    return Math.Floor(number / precision) * precision;
                case RoundingMethod.None:
                    return number;
                default:
                    throw new ArgumentException(string.Format("Unknown rounding method: '{0}'.", method));
            }
        }
    }
}
