using ralsaLio.Constants;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Shows the display label of a ScannerTypeEnum value.
    /// </summary>
    public class ScannerTypeEnumValueConverter : EnumDisplayAttributeValueConverter<ScannerTypeEnum>
    {
    }
}
