/*
 * Ascending name sort that orders NameNormalized in memory with the base's current-culture,
 * case-insensitive comparer. The SQL ordering comes from the base.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class AscNameStockItemOrder : NameStockItemOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderBy(i => i.NameNormalized, StringComparer);
    }
}
