using System;
using System.Globalization;
using ralsaLio.Constants;
using ralsaLio.Eet;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the icon of a document's EET state; waiting covers the simplified mode and error
    /// covers invalid data, as the EET filter groups them. A document not entered has no icon.
    /// </summary>
    public class EetStatusIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DocumentEetStatusEnum)value)
            {
                case DocumentEetStatusEnum.Success:
                    return ImageConstants.EetStatusSuccess;
                case DocumentEetStatusEnum.SuccessWithWarning:
                    return ImageConstants.EetStatusSuccessWithWarning;
                case DocumentEetStatusEnum.Waiting:
                case DocumentEetStatusEnum.SimplifiedMode:
                    return ImageConstants.EetStatusWaiting;
                case DocumentEetStatusEnum.Error:
                case DocumentEetStatusEnum.InvalidData:
                    return ImageConstants.EetStatusError;
                case DocumentEetStatusEnum.DoNotSend:
                    return ImageConstants.EetStatusDoNotSend;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
