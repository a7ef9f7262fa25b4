/*
 * Maps a SyncStatusEnum value to a localized label from Strings, for one-way display. Unboxing
 * null throws, so the value must always be a boxed SyncStatusEnum.
 */
using System;
using System.Globalization;
using ralsaLio.Constants;
using ralsaLio.Resources;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the name of a document's synchronization state, with the texts of the
    /// synchronization filter.
    /// </summary>
    public class PhStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((SyncStatusEnum)value)
            {
                // The confirmed state gets the plain Synchronized label, while the bare
                // Synchronized state is labelled as without confirmation.
                case SyncStatusEnum.SynchronizedAndConfirmed:
                    return Strings.Synchronized;
                case SyncStatusEnum.SynchronizedWithWarning:
                    return Strings.SynchronizedWithWarning;
                case SyncStatusEnum.Synchronized:
                    return Strings.SynchronizedWithoutConfirm;
                case SyncStatusEnum.Error:
                    return Strings.Error;
                // Every state not named above, including an undefined number, reads as not
                // synchronized.
                default:
                    return Strings.NotSynchronized;
            }
        }

        /// <summary>
        /// A label is never turned back into a state, so use this converter in one-way bindings
        /// only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
