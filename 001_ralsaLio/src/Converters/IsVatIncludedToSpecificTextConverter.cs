using System;
using System.Globalization;
using ralsaLio.Resources;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows whether a price includes VAT: "S DPH" for true, "Bez DPH" for false.
    /// </summary>
    public class IsVatIncludedToSpecificTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Strings.WithVat : Strings.WithoutVat;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
