/*
 * Defines the base item shape that IssueSlipItemDto and SaleVoucherItemDto extend. The
 * foreign-currency views in IssueSlipItemDto are computed from its UnitPrice, Price and PriceVAT.
 */
using System;

namespace ralsaLio.Api.Models.Documents
{
    public class DocumentItemDtoBase : IEntityDto
    {
        public Guid Guid { get; set; }

        public Guid MasterGuid { get; set; }

        public Guid? ItemTemplateGuid { get; set; }

        public int? ItemTemplateType { get; set; }

        public string Code { get; set; }

        public string Text { get; set; }

        public decimal? Quantity { get; set; }

        public string Unit { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// Nullable. IssueSlipItemDto reads a missing value as 0.
        /// </summary>
        public decimal? UnitPrice { get; set; }

        public decimal Price { get; set; }

        public int RateVAT { get; set; }

        public bool PayVAT { get; set; }

        /// <summary>
        /// IssueSlipItemDto adds this to Price to get the item total.
        /// </summary>
        public decimal PriceVAT { get; set; }

        public Guid? ParentItemGuid { get; set; }

        public int? RelationType { get; set; }

        public Guid? CentreGuid { get; set; }

        public Guid? ActivityGuid { get; set; }

        public string Note { get; set; }
    }
}
