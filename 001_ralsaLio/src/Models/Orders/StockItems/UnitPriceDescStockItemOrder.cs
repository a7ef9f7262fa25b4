/*
 * Descending price sort that orders by UnitPrice, highest first, in memory. The base builds the
 * SQL, which can prefer a selling-price amount.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class UnitPriceDescStockItemOrder : UnitPriceStockItemOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderByDescending(i => i.UnitPrice);
    }
}
