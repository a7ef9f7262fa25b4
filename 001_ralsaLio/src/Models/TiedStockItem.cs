/*
 * Company-database link from a stock item to a tied stock item, with a quantity and an
 * IsNotExpedite flag.
 */
using ralsaLio.Database.Attributes;
using System;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("TiedStockItem")]
    public class TiedStockItem : EntityBase, IStockItemRelation
    {
        public Guid StockItemId { get; set; }

        public Guid TiedStockItemId { get; set; }

        public bool IsNotExpedite { get; set; }

        public decimal Quantity { get; set; }
    }
}
