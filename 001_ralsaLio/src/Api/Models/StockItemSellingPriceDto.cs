/*
 * Amount of one selling price for a stock item, linked to the price by SellingPriceGuid.
 */
namespace ralsaLio.Api.Models
{
    using System;
    using Newtonsoft.Json;

    public class StockItemSellingPriceDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public decimal Amount { get; set; }

        public Guid SellingPriceGuid { get; set; }
    }
}
