using ralsaLio.Eet;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the display label of an EetItemType value.
    /// </summary>
    public class EetItemConverter : EnumDisplayAttributeValueConverter<EetItemType>
    {
    }
}
