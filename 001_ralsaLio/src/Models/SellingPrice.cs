/*
 * Describes one selling price as a row of a SQLite table named after the class, marked with
 * CompanyDatabase. It holds code, name, type, validity range, optional margin, rebate and
 * discount, VAT inclusion, rounding, currency and exchange rate, and implements IPhSync through
 * PhId.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(SellingPrice))]
    public class SellingPrice : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public SellingPriceType Type { get; set; }

        public int ValidityType { get; set; }

        public DateTime? ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        public decimal? Margin { get; set; }

        public decimal? Rebate { get; set; }

        public decimal? Discount { get; set; }

        public bool IsVatIncluded { get; set; }

        public decimal Rounding { get; set; }

        public string Currency { get; set; }

        public decimal? ExchangeRate { get; set; }

        public bool IsDeleted { get; set; }
    }
}
