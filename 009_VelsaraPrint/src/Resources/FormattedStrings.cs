/*
 * Exposes the period labels from the Strings resources with the first character upper-cased and
 * the rest left unchanged.
 */
using System;

namespace Velsara.Print.Resources
{
    public static class FormattedStrings
    {
        /// <summary>
        /// Each property reads its resource twice and needs it non-empty, because indexing [0]
        /// throws on an empty string; for example "weekly" becomes "Weekly".
        /// </summary>
        public static string PeriodDaily => Char.ToUpper(Strings.PeriodDaily[0]) + Strings.PeriodDaily.Substring(1);
        public static string PeriodWeekly => Char.ToUpper(Strings.PeriodWeekly[0]) + Strings.PeriodWeekly.Substring(1);
        public static string PeriodMonthly => Char.ToUpper(Strings.PeriodMonthly[0]) + Strings.PeriodMonthly.Substring(1);
        public static string PeriodQuarterly => Char.ToUpper(Strings.PeriodQuarterly[0]) + Strings.PeriodQuarterly.Substring(1);
        public static string PeriodYearly => Char.ToUpper(Strings.PeriodYearly[0]) + Strings.PeriodYearly.Substring(1);
    }
}
