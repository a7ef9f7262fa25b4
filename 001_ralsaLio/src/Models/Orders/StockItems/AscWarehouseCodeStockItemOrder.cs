/*
 * Ascending warehouse sort on WarehouseDivisionCodeNormalized, case-insensitive under the current
 * culture. The SQL orders a temp table's TopCodeNormalized column instead.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class AscWarehouseCodeStockItemOrder : WarehouseCodeStockItemOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderBy(i => i.WarehouseDivisionCodeNormalized, StringComparer);
    }
}
