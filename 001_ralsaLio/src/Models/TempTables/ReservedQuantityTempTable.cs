/*
 * Temporary row pairing a stock item id with its reserved quantity.
 */
using System;
using SQLite;

namespace ralsaLio.Models.TempTables
{
    public class ReservedQuantityTempTable : EntityBase
    {
        public Guid StockItemId { get; set; }

        public decimal ReservedQuantity { get; set; }
    }
}
