/*
 * Ascending counterpart that sorts AllowNegativeStockQuantity in memory with its default comparer.
 * It matches the base's ASC SQL on the same column.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public class AscAllowNegativeStockQuantityWarehouseDivisionOrder
        : AllowNegativeStockQuantityWarehouseDivisionOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<WarehouseDivisionSimple> SortItems(IEnumerable<WarehouseDivisionSimple> entities)
            => entities.OrderBy(i => i.AllowNegativeStockQuantity);
    }
}
