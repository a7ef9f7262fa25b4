/*
 * Picks an ImageConstants icon name for a nullable record count agenda state, serving AutoMapper
 * and Xamarin.Forms bindings through one typed method. Exceeded, almost exceeded and not exceeded
 * map to error, warning and success icons, and other values throw.
 */
using ralsaLio.Api;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using System;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class RecordCountAgendaStateToIconConverter : AutoMapper.IValueConverter<RecordCountAgendaStateEnum?, string>, IValueConverter
    {
        public string Convert(RecordCountAgendaStateEnum? recordCountAgendaState, AutoMapper.ResolutionContext context)
        {
            if (recordCountAgendaState.HasValue)
            {
                switch (recordCountAgendaState.Value)
                {
                    case RecordCountAgendaStateEnum.Exceeded:
                        return ImageConstants.EetStatusError;

                    case RecordCountAgendaStateEnum.AlmostExceeded:
                        return ImageConstants.EetStatusSuccessWithWarning;

                    case RecordCountAgendaStateEnum.NotExceeded:
                        return ImageConstants.EetStatusSuccess;

                    default:
                        throw new EnumValueNotImplementedException<RecordCountAgendaStateEnum>(recordCountAgendaState.Value);
                }
            }

            // Reached only when the state is null, so no icon name is returned.
            return null;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The nullable cast lets a null binding value reach the typed method, which returns
            // null for it.
            return Convert((RecordCountAgendaStateEnum?)value, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
