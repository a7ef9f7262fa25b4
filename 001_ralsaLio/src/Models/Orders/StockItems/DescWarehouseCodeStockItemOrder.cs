/*
 * Descending warehouse sort that orders WarehouseDivisionCodeNormalized in reverse,
 * case-insensitive under the current culture. The SQL orders the temp table's column DESC.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class DescWarehouseCodeStockItemOrder : WarehouseCodeStockItemOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderByDescending(i => i.WarehouseDivisionCodeNormalized, StringComparer);
    }
}
