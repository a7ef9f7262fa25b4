/*
 * Company-database link assigning a stock item to a warehouse category, with both id columns
 * indexed for lookups in either direction.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("StockItemToWarehouseCategory")]
    public class StockItemToWarehouseCategory : EntityBase
    {
        [Indexed]
        public Guid StockItemId { get; set; }

        [Indexed]
        public Guid WarehouseCategoryId { get; set; }
    }
}
