/*
 * Company-database row for a registration number under a stock item. It is indexed on StockItemId
 * for lookups and holds quantity, reclamation and serviced quantities, and an optional expiration
 * date.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.RegistrationNumber)]
    public class RegistrationNumber : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        public bool IsDeleted { get; set; }

        [Indexed]
        public Guid StockItemId { get; set; }

        public string Name { get; set; }

        public decimal Quantity { get; set; }

        public decimal ReclamationQuantity { get; set; }

        public decimal ServicedQuantity { get; set; }

        public DateTime? ExpirationDate { get; set; }
    }
}
