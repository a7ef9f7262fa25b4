/*
 * Yields true when a bound, possibly null InitPageFormEnum value equals the enum passed as the
 * converter parameter, and false otherwise.
 */
using ralsaLio.Constants;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class InitPageFormEnumToBoolConverter : IValueConverter
    {
        public bool Convert(InitPageFormEnum? value, InitPageFormEnum parameter)
        {
            // A null value never equals the non-null parameter, so it gives false.
            return value == parameter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((InitPageFormEnum?)value, (InitPageFormEnum)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
