/*
 * Company-database link row from a stock item to a child stock item, carrying a Quantity and
 * exposed through IStockItemRelation.
 */
using System;
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("StockItemToStockItemChild")]
    public class StockItemToStockItemChild : EntityBase, IStockItemRelation
    {
        /// <summary>
        /// Guid ItemStockItem entity.  
        /// </summary>
        public Guid StockItemId { get; set; }

        public Guid StockItemChildId { get; set; }

        public decimal Quantity { get; set; }
    }
}
