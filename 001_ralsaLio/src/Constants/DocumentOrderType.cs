/*
 * Sort orders by name, quantity or price, each ascending or descending.
 */
namespace ralsaLio.Constants
{
    public enum DocumentOrderType
    {
        NameAsc,
        NameDesc,
        QuantityAsc,
        QuantityDesc,
        PriceAsc,
        PriceDesc,
    }
}
