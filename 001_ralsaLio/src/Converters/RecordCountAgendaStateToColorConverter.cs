/*
 * Maps a record count agenda state to a text color for both AutoMapper and Xamarin.Forms bindings.
 * The binding overload casts its object value and delegates to the typed method, and any state
 * outside the three handled ones throws.
 */
using ralsaLio.Api;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using System;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class RecordCountAgendaStateToColorConverter : AutoMapper.IValueConverter<RecordCountAgendaStateEnum, Color>, IValueConverter
    {
        public Color Convert(RecordCountAgendaStateEnum recordCountAgendaState, AutoMapper.ResolutionContext context)
        {
            switch (recordCountAgendaState)
            {
                case RecordCountAgendaStateEnum.NotExceeded:
                    return Color.Black;

                case RecordCountAgendaStateEnum.AlmostExceeded:
                    return Color.FromHex("FE9307");

                case RecordCountAgendaStateEnum.Exceeded:
                    return Color.Red;

                // A value outside the three named states, such as a cast integer, throws rather
                // than falling back to a default color.
                default:
                    throw new EnumValueNotImplementedException<RecordCountAgendaStateEnum>(recordCountAgendaState);
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The context is passed as null because the typed method never reads it; a null
            // binding value fails this cast to the non-nullable enum.
            return Convert((RecordCountAgendaStateEnum)value, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
