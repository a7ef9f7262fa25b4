using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Visible (true) only for a value that is not null and, for text, not empty.
    /// </summary>
    public class NullVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrEmpty(text) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
