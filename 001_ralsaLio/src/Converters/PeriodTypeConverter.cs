/*
 * Maps a PeriodType to its formatted label from FormattedStrings, for one-way display. Anything
 * that is not a PeriodType, null included, shows as empty text.
 */
using ralsaLio.Constants;
using System;
using System.Globalization;
using Velsara.Print.Resources;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the name of a report period, the same label that Lists.PeriodTypes offers.
    /// </summary>
    public class PeriodTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike a direct cast, the pattern test lets null or a value of another type through
            // without throwing.
            if (!(value is PeriodType periodType))
            {
                return string.Empty;
            }

            switch (periodType)
            {
                case PeriodType.Daily:
                    return FormattedStrings.PeriodDaily;
                case PeriodType.Weekly:
                    return FormattedStrings.PeriodWeekly;
                case PeriodType.Monthly:
                    return FormattedStrings.PeriodMonthly;
                case PeriodType.Quarterly:
                    return FormattedStrings.PeriodQuarterly;
                case PeriodType.Yearly:
                    return FormattedStrings.PeriodYearly;
                // A value without a label here, such as a number outside the named members, shows
                // its ToString text rather than a blank.
                default:
                    return periodType.ToString();
            }
        }

        /// <summary>
        /// A label is never read back into a period, so use this converter in one-way bindings
        /// only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
