/*
 * Describes one selling price: its type, validity window, optional margin, rebate and discount,
 * VAT inclusion, rounding, and currency with an optional exchange rate.
 */
namespace ralsaLio.Api.Models
{
    using System;
    using ralsaLio.Constants;

    public class SellingPriceDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public SellingPriceType Type { get; set; }

        /// <summary>
        /// A plain integer, unlike Type, which uses the SellingPriceType enum.
        /// </summary>
        public int ValidityType { get; set; }

        public DateTimeOffset? ValidFrom { get; set; }

        public DateTimeOffset? ValidTo { get; set; }

        public decimal? Margin { get; set; }

        public decimal? Rebate { get; set; }

        public decimal? Discount { get; set; }

        public bool IsVatIncluded { get; set; }

        public decimal Rounding { get; set; }

        public string Currency { get; set; }

        public decimal? ExchangeRate { get; set; }
    }
}
