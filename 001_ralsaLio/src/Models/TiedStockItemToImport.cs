/*
 * Import shape of a tied-item link, keyed by integer PhIds rather than Guids, carrying a storage
 * id and the selling prices to import.
 */
using System.Collections.Generic;

namespace ralsaLio.Models
{
    public class TiedStockItemToImport
    {
        public int StockItemPhId { get; set; }
        public int TiedStockItemPhId { get; set; }
        public bool IsNotExpedite { get; set; }
        public decimal Quantity { get; set; }
        public int StorageId { get; set; }
        public List<TiedStockItemSellingPriceToImport> TiedStockItemSellingPrices { get; set; }
    }
}
