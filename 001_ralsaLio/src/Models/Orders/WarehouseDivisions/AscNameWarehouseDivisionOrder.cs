/*
 * Ascending name sort for warehouse divisions that orders CodeNormalized case-insensitively under
 * the current culture. This is the same column the base uses in SQL.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public class AscNameWarehouseDivisionOrder : NameWarehouseDivisionOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<WarehouseDivisionSimple> SortItems(IEnumerable<WarehouseDivisionSimple> entities)
            => entities.OrderBy(i => i.CodeNormalized, StringComparer);
    }
}
