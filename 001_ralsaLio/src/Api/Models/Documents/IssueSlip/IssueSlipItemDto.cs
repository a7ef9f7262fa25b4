/*
 * Defines an issue slip item whose foreign-currency values are its home amounts unchanged.
 */
using System;

namespace ralsaLio.Api.Models.Documents.IssueSlip
{
    public class IssueSlipItemDto : DocumentItemDtoBase, IForeignCurrencyDocumentItem
    {
        public decimal TransferredQuantity { get; set; }

        /// <summary>
        /// A null UnitPrice reads as 0.
        /// </summary>
        public decimal UnitPriceInForeignCurrency => UnitPrice.GetValueOrDefault();

        public decimal PriceInForeignCurrency => Price;

        public decimal PriceVatInForeignCurrency => PriceVAT;

        /// <summary>
        /// Example: Price 100 plus PriceVAT 21 gives 121.
        /// </summary>
        public decimal PriceSumInForeignCurrency => Price + PriceVAT;

        public Guid? ReceivedOrderItemGuid { get; set; }
    }
}
