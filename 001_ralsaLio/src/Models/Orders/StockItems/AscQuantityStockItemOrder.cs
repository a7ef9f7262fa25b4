/*
 * Ascending quantity sort: false IsAvailableQuantityTextVisible sorts before true, and
 * AvailableQuantity rises within each group. The base supplies the two-key SQL ordering.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class AscQuantityStockItemOrder : QuantityStockItemOrderBase<AscOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderBy(i => i.IsAvailableQuantityTextVisible).ThenBy(i => i.AvailableQuantity);
    }
}
