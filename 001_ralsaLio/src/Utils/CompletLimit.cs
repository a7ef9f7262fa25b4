/*
 * Holds a child stock item with its minimum and maximum quantity.
 */
using ralsaLio.Models;

namespace ralsaLio.Utils
{
    public class CompletLimit
    {
        public StockItem ChildStockItem { get; set; }
        public decimal MinQuantity { get; set; }
        public decimal MaxQuantity { get; set; }
    }
}
