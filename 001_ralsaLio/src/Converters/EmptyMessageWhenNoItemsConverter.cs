using System;
using System.Collections;
using System.Globalization;
using ralsaLio.Resources;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the "printer not found" message for a missing or empty list, and no text otherwise.
    /// </summary>
    public class EmptyMessageWhenNoItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IEnumerable items && items.GetEnumerator().MoveNext() ? string.Empty : Strings.PrinterNotFound;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
