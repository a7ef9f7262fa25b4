/*
 * Selling price kinds: basic, secondary or discount.
 */
namespace ralsaLio.Constants
{
    public enum SellingPriceType
    {
        BasicPrice,
        SecondaryPrice,
        Discount,
    }
}
