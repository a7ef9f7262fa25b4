/*
 * Maps a boolean binding value to bold text when true and to no font attributes when false; the
 * direct cast throws on a null or non-bool value, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class CompanyUnitFontConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return (bool)value ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
