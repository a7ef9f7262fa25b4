/*
 * Links a parent item template to a child item template with a quantity. Each link also lists its
 * own selling price amounts, and each amount points back to the link through
 * ItemTemplateToItemTemplateChildGuid.
 */
using System;
using System.Collections.Generic;

namespace ralsaLio.Api.Models
{
    public class StockItemToStockItemChildDto
    {
        public Guid Guid { get; set; }

        public Guid ItemTemplateParentGuid { get; set; }

        public Guid ItemTemplateChildGuid { get; set; }

        public decimal Quantity { get; set; }

        public IEnumerable<StockItemToStockItemChildSellingPricesDto> ItemTemplateToItemTemplateChildSellingPrices { get; set; }
    }

    public class StockItemToStockItemChildSellingPricesDto
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public decimal Amount { get; set; }

        public Guid SellingPriceGuid { get; set; }

        public Guid ItemTemplateToItemTemplateChildGuid { get; set; }
    }
}
