/*
 * Ascending code sort that orders CodeNormalized in memory with the default string comparer, not a
 * case-insensitive one.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    internal class AscCodeStockItemOrder : CodeStockItemOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderBy(i => i.CodeNormalized);
    }
}
