/*
 * Reuses EnumDisplayAttributeValueConverter for MphVariantType values, adding no members of its
 * own.
 */
using ralsaLio.Api;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    public class MphVariantTypeConverter : EnumDisplayAttributeValueConverter<MphVariantType>
    {
        
    }
}
