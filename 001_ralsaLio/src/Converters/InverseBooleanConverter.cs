/*
 * Flips a bool in both directions, so a two-way binding writes the negated flag back to its
 * source.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Negates a bool, in both directions.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing null throws, so the bound value must be a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
