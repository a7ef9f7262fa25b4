/*
 * Descending counterpart that sorts AllowNegativeStockQuantity in memory from highest value to
 * lowest. It matches the base's DESC SQL on the same column.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public class DescAllowNegativeStockQuantityWarehouseDivisionOrder
        : AllowNegativeStockQuantityWarehouseDivisionOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<WarehouseDivisionSimple> SortItems(IEnumerable<WarehouseDivisionSimple> entities)
            => entities.OrderByDescending(i => i.AllowNegativeStockQuantity);
    }
}
