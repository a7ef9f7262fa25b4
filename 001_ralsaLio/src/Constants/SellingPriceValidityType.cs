/*
 * Validity of a selling price: permanent, time limited or suspended.
 */
namespace ralsaLio.Constants
{
    public enum SellingPriceValidityType
    {
        Permanent,
        TimeLimited,
        Suspended
    }
}
