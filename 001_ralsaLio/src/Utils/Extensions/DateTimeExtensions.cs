using ralsaLio.Constants;
using System;

namespace ralsaLio.Utils.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns the first day of the week that the specified
        /// date is in. 
        /// </summary>
        public static DateTime StartOfWeek(this DateTime dt)
        {
            // Weeks run Monday to Sunday. Wednesday (3) subtracts 2. Sunday (0) gives -1, which is
            // corrected below to 6, so a Sunday maps back to the preceding Monday.
            var daysToSubtract = (int)dt.DayOfWeek - 1;

            // the DayOfWeek enum starts with Sunday=0, Monday=1 ...
            if (daysToSubtract < 0)
            {
                daysToSubtract += 7; // starts on Monday
            }

            return dt.AddDays(-1 * daysToSubtract).Date;
        }

        /// <summary>
        /// Returns the last day of the week that the specified
        /// date is in.
        /// </summary>
        public static DateTime EndOfWeek(this DateTime dt)
        {
            // Returns the Sunday that closes the Monday-based week. Sunday (0) gives 6, which is
            // reset to 0 so Sunday returns itself. Saturday (6) gives 0, then 1. Monday (1) gives
            // 5, then 6.
            var daysToAdd = 6 - (int)dt.DayOfWeek;

            if (daysToAdd == 6)
            {
                daysToAdd = 0;
            }
            else
            {
                daysToAdd++;
            }

            // Like every method here, the result is midnight, so a time later on that last day
            // compares greater than it.
            return dt.AddDays(daysToAdd).Date;
        }

        /// <summary>
        /// Returns the first day of the month that
        /// the specified date is in.
        /// </summary>
        public static DateTime StartOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1);
        }

        /// <summary>
        /// Returns the last day of the month that
        /// the specified date is in.
        /// </summary>
        public static DateTime EndOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
        }

        /// <summary>
        /// Returns the first day of the quarter that
        /// the specified date is in.
        /// </summary>
        public static DateTime StartOfQuarter(this DateTime dt)
        {
            // Month 5 gives (4 / 3) * 3 + 1 = 4, and month 8 gives 7.
            var monthItem = ((dt.Month - 1) / 3) * 3 + 1;
            return new DateTime(dt.Year, monthItem, 1);
        }

        /// <summary>
        /// Returns the last day of the quarter that
        /// the specified date is in.
        /// </summary>
        public static DateTime EndOfQuarter(this DateTime dt)
        {
            // Month 5 gives (4 / 3) * 3 + 3 = 6, the last month of its quarter.
            var monthItem = ((dt.Month - 1) / 3) * 3 + 3;
            return new DateTime(dt.Year, monthItem, DateTime.DaysInMonth(dt.Year, monthItem));
        }

        /// <summary>
        /// Returns the first day of the year that
        /// the specified date is in.
        /// </summary>
        public static DateTime StartOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 1, 1);
        }

        /// <summary>
        /// Returns the last day of the year that
        /// the specified date is in.
        /// </summary>
        public static DateTime EndOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 12, 31);
        }

        /// <summary>
        /// Any other period type returns the input unchanged, including its time of day.
        /// </summary>
        public static DateTime GetStartOfPeriod(this DateTime dt, PeriodType periodType)
        {
            switch (periodType)
            {
                case PeriodType.Yearly:
                    return dt.StartOfYear();
                case PeriodType.Quarterly:
                    return dt.StartOfQuarter();
                case PeriodType.Monthly:
                    return dt.StartOfMonth();
                case PeriodType.Weekly:
                    return dt.StartOfWeek();
                default:
                    return dt;
            }
        }

        public static DateTime GetEndOfPeriod(this DateTime dt, PeriodType periodType)
        {
            switch (periodType)
            {
                case PeriodType.Yearly:
                    return dt.EndOfYear();
                case PeriodType.Quarterly:
                    return dt.EndOfQuarter();
                case PeriodType.Monthly:
                    return dt.EndOfMonth();
                case PeriodType.Weekly:
                    return dt.EndOfWeek();
                default:
                    return dt;
            }
        }

        public static int GetQuarterNumber(this DateTime dt)
        {
            // Month 11 gives 10 / 3 + 1 = 4.
            return ((dt.Month - 1) / 3) + 1;
        }
    }
}
