/*
 * Stored selling price for a tied-item link. Its StockItemRelationId property is written to the
 * TiedStockItemId column, and rows are filled from import objects by
 * SetFromTiedStockItemSellingPriceToImport.
 */
using System;
using System.Linq;
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("TiedStockItemSellingPrice")]
    public class TiedStockItemSellingPrice : EntityBase, IStockItemSellingPrice, IStockItemRelationSellingPrice
    {
        [Column("TiedStockItemId")]
        public Guid StockItemRelationId { get; set; }

        public Guid SellingPriceId { get; set; }

        [MaxLength(10)]
        public string Name { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Unused stockItemId obtained from StockItemRelationId for purposes of IStockItemSellingPrice interface.
        /// </summary>
        [Ignore]
        public Guid StockItemId => StockItemRelationId;

        /// <summary>
        /// Copies Id, the tied-item id, the selling price id, Name and Amount; SellingPricePhId on
        /// the import object is not carried over.
        /// </summary>
        public void SetFromTiedStockItemSellingPriceToImport(TiedStockItemSellingPriceToImport item)
        {
            Id = item.Id;
            StockItemRelationId = item.TiedStockItemId;
            SellingPriceId = item.SellingPriceId;
            Name = item.Name;
            Amount = item.Amount;
        }
    }
}
