/*
 * Reuses EnumDisplayAttributeValueConverter for RecordCountAgendaType values without adding any
 * members.
 */
using ralsaLio.Api;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class RecordCountAgendaTypeConverter: EnumDisplayAttributeValueConverter<RecordCountAgendaType>
    {
    }
}
