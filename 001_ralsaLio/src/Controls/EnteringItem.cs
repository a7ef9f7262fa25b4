/*
 * Field being entered: unit price, quantity or discount percentage.
 */
namespace ralsaLio.Controls
{
    public enum EnteringItem
    {
        UnitPrice,
        Quantity,
        DiscountPercentage,
    }
}
