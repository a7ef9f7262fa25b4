/*
 * Six sort orders: by name, quantity or price, each ascending or descending.
 */
namespace ralsaLio.Constants
{
    public enum HistoryOrderType
    {
        NameAsc,
        NameDesc,
        QuantityAsc,
        QuantityDesc,
        PriceAsc,
        PriceDesc
    }
}
