/*
 * Import form of the child link: it adds integer PhId keys for both items and for storage, plus
 * the child's selling prices to import.
 */
using System.Collections.Generic;

namespace ralsaLio.Models
{
    public class StockItemToStockItemChildToImport : StockItemToStockItemChild
    {
        public int StockItemPhId { get; set; }
        public int StockItemChildPhId { get; set; }
        public int StoragePhId
        {
            get; set;
        }
        public List<StockItemChildSellingPriceToImport> StockItemChildSellingPrices { get; set; }
    }
    
}
