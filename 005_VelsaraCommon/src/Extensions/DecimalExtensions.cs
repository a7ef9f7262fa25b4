/*
 * Converts decimals to floats that round in a chosen direction, formats decimals as text with a
 * bounded number of decimal places, and treats null and zero alike for nullable decimals.
 * ToSingleCeil and ToSingleFloor share one private routine that first converts directly, then
 * nudges the result one step in the requested direction when the float landed on the wrong side of
 * the decimal.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Velsara.Common.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        ///     Zaokrąglenie w górę do najbliższej float wartości.
        /// </summary>
        /// <param name="dec">To round up.</param>
        public static float ToSingleCeil(this decimal dec)
        {
            return ToSingle(dec, true);
        }

        /// <summary>
        ///     Zaokrąglenie w dół do najbliższej float wartości.
        /// </summary>
        /// <param name="dec">To round down.</param>
        public static float ToSingleFloor(this decimal dec)
        {
            return ToSingle(dec, false);
        }

        /// <summary>
        ///     Converts this decimal to string formatted with two decimal places.
        /// </summary>
        /// <param name="dec">This decimal.</param>
        public static string ToCzString(this decimal dec)
        {
            return dec.ToCzString(2, 2, true);
        }

        public static string ToCzString(this decimal dec, byte decimalPlaces, byte minimumDecimalPlaces = 2,
            bool trimDecimalZeros = true)
        {
            // Places above 99 are clamped to 99 before the format string is built, so new
            // string('0', …) stays bounded.
            if (decimalPlaces > 99) 
            { decimalPlaces = 99; }

            if (minimumDecimalPlaces > decimalPlaces)
            {
                throw new ArgumentException("Parameter 'minimumDecimalPlaces' cannot be greater than parameter 'decimalPlaces'.");
            }

            if (!trimDecimalZeros)
            {
                // Zeros are forced only up to the minimum and '#' marks optional places. For
                // example, 1.5m with (4, 2, false) uses "#0.00##" and gives 1.50 in the current
                // culture.
                return dec.ToString("#0." + new string('0', minimumDecimalPlaces) + new string('#', decimalPlaces - minimumDecimalPlaces));
            }

            // Every place is forced here: 1.5m with (4, 2, true) uses "#0.0000" and gives 1.5000.
            return dec.ToString("#0." + new string('0', decimalPlaces));
        }

        private static float ToSingle(decimal dec, bool ceil)
        {
            float rawConversion = Convert.ToSingle(dec);
            try
            {
            // The float is turned back into a decimal so it can be compared with the input and
            // checked for being on the wrong side of it.
            decimal smallestWholenessDifference = Convert.ToDecimal(rawConversion);

            if ((ceil && smallestWholenessDifference < dec)
                || (!ceil && smallestWholenessDifference > dec))
            {
                // The "E" format writes a mantissa with six decimals and an exponent, for example
                // "9.999999E+003", which is split at 'E' into the two parts.
                string s = rawConversion.ToString("E", CultureInfo.InvariantCulture);
                int ePos = s.IndexOf('E');
                string mString = s.Substring(0, ePos);
                string eString = s.Substring(ePos + 1);

                int changeM = ceil ? 1 : -1;
                decimal startM = decimal.Parse(mString,
                    NumberStyles.Any, CultureInfo.InvariantCulture);
                // The 0.000001 step moves the last printed mantissa digit up for ceiling or down
                // for floor.
                decimal m = startM
                    + changeM * new decimal(1, 0, 0, false, 6); // modify unstable place
                decimal e = decimal.Parse(eString,
                    NumberStyles.Any, CultureInfo.InvariantCulture);
                int floorM = (int)Math.Floor(m);
                int floorStart = (int)Math.Floor(startM);
                int floorDiff = floorM - floorStart;
                // When the step crosses a whole number, for example 9.999999 + 0.000001 =
                // 10.000000, floorDiff is 1. startM is then divided by 10, giving 0.9999999, the
                // step is reapplied, giving 1.0000009, and the exponent is raised by 1.
                if (floorDiff != 0) // moved 1, adjust last digit of m
                {
                    startM *= (decimal)Math.Pow(10, -floorDiff);
                    m = startM + changeM * new decimal(1, 0, 0, false, 6);
                }
                e += floorDiff;

                rawConversion = (float)m * (float)Math.Pow(10, (double)e);
            }
            }
            catch (Exception) {}

            // When the adjustment throws, the exception is caught and the plain conversion is
            // returned.
            return rawConversion;
        }

        /// <summary>
        ///     Returns null if value passed was 0.
        /// </summary>
        /// <param name="value"></param>
        public static decimal? ZeroToNull(this decimal? value)
        {
            // A null input compares unequal to 0 and passes through as null.
            return (value == 0) ? null : value;
        }

        /// <summary>
        ///     Returns true if is null or zero.
        /// </summary>
        /// <param name="value"></param>
        public static bool IsNullOrZero(this decimal? value)
        {
            return (value == null || value == 0);
        }

        public static bool HasValueAndDiffersFromZero(this decimal? value)
        {
            return (value != null && value != 0);
        }
    }
}
