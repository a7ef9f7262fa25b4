/*
 * Describes a stock item as listed with its selling prices: code, name, unit, EAN and PLU,
 * quantities, VAT rate and prices, storage location and EET item type. SellingPrices holds its
 * per-price amounts, and ItemTemplateToItemTemplateChilds holds child item templates with their
 * quantities.
 */
namespace ralsaLio.Api.Models
{
    using System;
    using System.Collections.Generic;
    using Eet;
    using EetItemType = Velsara.Eet.Constants.AlredorEetItemType;

    public class StockItemDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public decimal DiscountPercentage { get; set; }

        public decimal? AvailableQuantityOnApi { get; set; }

        public decimal? PhReservedQuantity { get; set; }

        public decimal ComplaintQuantity { get; set; }

        public int? Type { get; set; }

        public string Ean { get; set; }

        public int? Plu { get; set; }

        public int RateVat { get; set; }

        public bool? PayVat { get; set; }

        public decimal? UnitPrice { get; set; }

        public decimal Price { get; set; }

        public decimal PriceVat { get; set; }

        public int? StorageId { get; set; }

        public string StoragePath { get; set; }

        public bool? IsSales { get; set; }

        public string AdditionalText { get; set; }

        public EetItemType EetItemType { get; set; }

        public IEnumerable<StockItemSellingPriceDto> SellingPrices { get; set; }

        public IEnumerable<StockItemToStockItemChildDto> ItemTemplateToItemTemplateChilds { get; set; }

        /// <summary>
        /// Qualified with Constants so the type resolves to that namespace's enum.
        /// </summary>
        public Constants.RegistrationNumberType RegistrationNumberType { get; set; }
    }
}
