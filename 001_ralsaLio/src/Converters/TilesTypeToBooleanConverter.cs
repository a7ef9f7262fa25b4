using System;
using System.Globalization;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// True when the tile type shown is the one given as the parameter.
    /// </summary>
    public class TilesTypeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
