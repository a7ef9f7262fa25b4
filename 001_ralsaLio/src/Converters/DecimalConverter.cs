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
            // The value keeps the decimal places it was typed with (3,00 stays 3,00), so what the
            // entry shows and what it reads back agree and the two-way binding settles.
            return Math.Round((decimal)value, decimalPlaces).ToString(culture);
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
