/*
 * Turns a DocumentEetStatusEnum value into a localized label from Strings, for one-way display
 * only. The value must be a boxed DocumentEetStatusEnum.
 */
using System;
using System.Globalization;
using ralsaLio.Eet;
using ralsaLio.Resources;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the name of a document's EET state, with the same grouping as the EET filter.
    /// </summary>
    public class EetStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing null throws here, so the binding must always supply a status.
            switch ((DocumentEetStatusEnum)value)
            {
                case DocumentEetStatusEnum.Success:
                    return Strings.EetStatusSuccess;
                case DocumentEetStatusEnum.SuccessWithWarning:
                    return Strings.EetStatusSuccessWithWarning;
                // Waiting and SimplifiedMode share one label, as Error and InvalidData do below,
                // so two states read alike in a list.
                case DocumentEetStatusEnum.Waiting:
                case DocumentEetStatusEnum.SimplifiedMode:
                    return Strings.EetStatusWaitingAndSimplified;
                case DocumentEetStatusEnum.Error:
                case DocumentEetStatusEnum.InvalidData:
                    return Strings.Error;
                case DocumentEetStatusEnum.DoNotSend:
                    return Strings.EetStatusDoNotSend;
                // Any other value, including a number outside the named members, reads as not
                // entered.
                default:
                    return Strings.DoNotEnter;
            }
        }

        /// <summary>
        /// Labels are never turned back into states, so a binding that writes back ends in this
        /// exception.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
