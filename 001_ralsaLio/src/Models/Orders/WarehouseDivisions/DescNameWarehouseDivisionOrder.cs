/*
 * Descending name sort that orders warehouse divisions on CodeNormalized in reverse,
 * case-insensitive under the current culture. It matches the base's DESC SQL.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public class DescNameWarehouseDivisionOrder : NameWarehouseDivisionOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<WarehouseDivisionSimple> SortItems(IEnumerable<WarehouseDivisionSimple> entities)
            => entities.OrderByDescending(i => i.CodeNormalized, StringComparer);
    }
}
