/*
 * Picks an ImageConstants icon for a SyncStatusEnum value, for one-way display. Unboxing null
 * throws.
 */
using System;
using System.Globalization;
using ralsaLio.Constants;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the icon of a document's synchronization state; an error and no synchronization share
    /// one icon.
    /// </summary>
    public class PhStatusIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((SyncStatusEnum)value)
            {
                // Synchronized and SynchronizedAndConfirmed get separate icons, matching the
                // different labels that PhStatusConverter gives them.
                case SyncStatusEnum.Synchronized:
                    return ImageConstants.PhStatusSynchronized;
                case SyncStatusEnum.SynchronizedAndConfirmed:
                    return ImageConstants.PhStatusSynchronizedAndConfirmed;
                case SyncStatusEnum.SynchronizedWithWarning:
                    return ImageConstants.PhStatusSynchronizedWithWarning;
                // Error, not synchronized and any other value all land here, so the result is
                // never null and the image never goes blank.
                default:
                    return ImageConstants.PhStatusErrorAndNotSynchronized;
            }
        }

        /// <summary>
        /// No icon maps back to a state, so use this converter in one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
