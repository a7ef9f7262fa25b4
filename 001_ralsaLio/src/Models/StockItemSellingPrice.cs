/*
 * Stores one named selling price amount for a stock item as a SQLite row. The import subclass adds
 * a numeric selling price id used alongside the Guid.
 */
using ralsaLio.Database.Attributes;
using ralsaLio.Models.Attributtes;
using SQLite;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("StockItemSellingPrice")]
    public class StockItemSellingPrice : EntityBase, IStockItemSellingPrice
    {
        /// <summary>
        /// RetainIndexAttributte is a project attribute whose effect is defined elsewhere;
        /// SellingPriceId below carries the standard SQLite Indexed attribute.
        /// </summary>
        [RetainIndexAttributte]
        public Guid StockItemId { get; set; }

        [MaxLength(10)]
        public string Name { get; set; }

        public decimal Amount { get; set; }

        [Indexed]
        public Guid SellingPriceId { get; set; }

        /// <summary>
        /// Copies all five stored fields, including Id, so the target takes on the source row's
        /// identity.
        /// </summary>
        public void Copy(StockItemSellingPrice stockItemSellingPrice)
        {
            Id = stockItemSellingPrice.Id;
            StockItemId = stockItemSellingPrice.StockItemId;
            Name = stockItemSellingPrice.Name;
            Amount = stockItemSellingPrice.Amount;
            SellingPriceId = stockItemSellingPrice.SellingPriceId;
        }
    }

    /// <summary>
    /// Adds only SellingPricePhId. Passing an import object to Copy drops that value.
    /// </summary>
    public class StockItemSellingPriceToImport : StockItemSellingPrice
    {
        public int SellingPricePhId { get; set; }
    }
}
