using System;
using System.Globalization;
using System.Linq;
using ralsaLio.Utils;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the name of a VAT rate number (0 zero, 1 basic, 2 reduced, 3 second reduced), as the
    /// VAT rate list names it.
    /// </summary>
    public class VatRateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var vatRate = System.Convert.ToInt32(value);
            return Lists.VatRates().First(i => (int)i.Id == vatRate).Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
