/*
 * Descending code sort that orders CodeNormalized in reverse with the default comparer. It pairs
 * with the base's "StockItem.CodeNormalized DESC".
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class DescCodeStockItemOrder : CodeStockItemOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderByDescending(i => i.CodeNormalized);
    }
}
