using System;

namespace Velsara.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The last tick of the value's day, so a "valid to" date includes that whole day.
        /// </summary>
        public static DateTime GetLastTimeOfDay(this DateTime dateTime)
        {
            return dateTime.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// Null stays null.
        /// </summary>
        public static DateTime? GetLastTimeOfDay(this DateTime? dateTime)
        {
            return dateTime?.GetLastTimeOfDay();
        }
    }
}
