/*
 * Descending name sort that orders NameNormalized in reverse with the base's current-culture,
 * case-insensitive comparer. The SQL ordering comes from the base.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class DescNameStockItemOrder : NameStockItemOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderByDescending(i => i.NameNormalized, StringComparer);
    }
}
