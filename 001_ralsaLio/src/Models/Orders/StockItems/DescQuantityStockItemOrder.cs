/*
 * Descending quantity sort: items with true IsAvailableQuantityTextVisible come first, then each
 * group runs from the highest AvailableQuantity. Both keys are reversed relative to the ascending
 * variant.
 */
using ralsaLio.Models.Orders.Directions;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders.StockItems
{
    public class DescQuantityStockItemOrder : QuantityStockItemOrderBase<DescOrderDirection>
    {
        public override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> entities)
            => entities.OrderByDescending(i => i.IsAvailableQuantityTextVisible).ThenByDescending(i => i.AvailableQuantity);
    }
}
