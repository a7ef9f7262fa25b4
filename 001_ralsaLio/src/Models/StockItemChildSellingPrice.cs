/*
 * Stores a selling price attached to a parent-child stock item relation. Its Copy method fills it
 * from the import subclass, which additionally carries a numeric selling price id.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("StockItemChildSellingPrice")]
    public class StockItemChildSellingPrice : EntityBase, IStockItemSellingPrice, IStockItemRelationSellingPrice
    {
        /// <summary>
        /// The property name differs from its SQLite column name StockItemToStockItemChildId; the
        /// Column attribute keeps the stored name.
        /// </summary>
        [Column("StockItemToStockItemChildId")]
        public Guid StockItemRelationId { get; set; }

        public Guid SellingPriceId { get; set; }

        [MaxLength(10)]
        public string Name { get; set; }

        public decimal Amount { get; set; }

        [Ignore]
        public Guid StockItemId => StockItemRelationId;

        /// <summary>
        /// Copies every stored field; SellingPricePhId from the import object is not kept.
        /// </summary>
        public void Copy(StockItemChildSellingPriceToImport item)
        {
            Id = item.Id;
            StockItemRelationId = item.StockItemRelationId;
            SellingPriceId = item.SellingPriceId;
            Name = item.Name;
            Amount = item.Amount;
        }
    }

    public class StockItemChildSellingPriceToImport : StockItemChildSellingPrice
    {
        public int SellingPricePhId { get; set; }
    }
}
