/*
 * Ascending price sort by UnitPrice alone in memory. The base's SQL may instead prefer a
 * selling-price amount when one is selected.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class AscUnitPriceStockItemOrder : UnitPriceStockItemOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderBy(i => i.UnitPrice);
    }
}
