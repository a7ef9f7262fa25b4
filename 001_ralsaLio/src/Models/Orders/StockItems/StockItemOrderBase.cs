/*
 * Fixes the entity as StockItemSimple and the query parameters as StockItemSimpleQueryParamsBase,
 * leaving only the direction open.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class StockItemOrderBase<TOrderDirection>
        : OrderBase<StockItemSimple, StockItemSimpleQueryParamsBase, TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
    }
}
