/*
 * Picks a synchronization icon from a DateTimeOffset binding value, compared with now minus one
 * day at conversion time: a sync 23 hours ago gives the synchronized image, one 25 hours ago the
 * old one. ConvertBack always throws.
 */
using System;
using System.Globalization;
using ralsaLio.Constants;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class CompanyUnitSynchronizationIconConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var isActual = (DateTimeOffset)value > DateTimeOffset.Now.AddDays(-1);
            return isActual ? ImageConstants.Synchronized : ImageConstants.SynchronizedOld;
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
