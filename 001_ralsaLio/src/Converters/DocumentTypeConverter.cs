/*
 * Turns a NumericalSeriesDocumentType binding value into a string by delegating to the extension
 * helper; the direct cast throws on null or any other type, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using ralsaLio.Models.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    class DocumentTypeConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return NumericalSeriesDocumentTypeExtensions.ConvertNumericalSeriesDocumentTypeToString((Constants.NumericalSeriesDocumentType) value);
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
