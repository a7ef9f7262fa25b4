/*
 * Import shape of a tied-item selling price, with an extra SellingPricePhId integer key beside the
 * Guid ids.
 */
using System;

namespace ralsaLio.Models
{
    public class TiedStockItemSellingPriceToImport : EntityBase
    {
        public Guid TiedStockItemId { get; set; }

        public Guid SellingPriceId { get; set; }

        public string Name { get; set; }

        public decimal Amount { get; set; }

        public int SellingPricePhId { get; set; }
    }
}
