using ralsaLio.Api;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the Display name of a repetition interval (e.g. "this day").
    /// </summary>
    public class RepetitionIntervalEnumConverter : EnumDisplayAttributeValueConverter<RepetitionIntervalEnum>
    {
    }
}
