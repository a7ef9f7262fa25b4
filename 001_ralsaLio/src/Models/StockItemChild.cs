/*
 * Extends a stock item with its parent item's Guid and an optional selling-price Guid.
 */
using System;

namespace ralsaLio.Models
{
    public class StockItemChild : StockItem
    {
        public Guid ParentStockItemId { get; set; }

        public Guid? SellingPriceId { get; set; }
    }
}
