using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows a decimal with at most the number of decimal places given as the parameter (two when
    /// none is given) and reads the typed text back; spaces are ignored and an empty entry is zero.
    /// Text that is not a number leaves the bound value as it is.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var decimalPlaces = parameter == null ? 2 : int.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
            return ((decimal)value).ToString("0." + new string('#', decimalPlaces), culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string ?? string.Empty).Replace(" ", string.Empty).Replace("\u00A0", string.Empty);
            if (text.Length == 0)
            {
                return 0m;
            }

            return decimal.TryParse(text, NumberStyles.Number, culture, out var number) ? (object)number : Binding.DoNothing;
        }
    }
}
