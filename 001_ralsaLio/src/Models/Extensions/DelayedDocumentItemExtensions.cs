/*
 * Turns a delayed document item into a new DocumentItem by copying its template, text, relation
 * and pricing fields one to one, with no recalculation of Price or Vat.
 */
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Models.Extensions
{
    public static class DelayedDocumentItemExtensions
    {
        public static DocumentItem ToDocumentItem(this DelayedDocumentItem delayedDocumentItem)
        {
            // Id is not copied, so the new item keeps whatever Id its own construction gives it.
            var item = new DocumentItem
            {
                MasterId = delayedDocumentItem.MasterId,
                ItemTemplateId = delayedDocumentItem.ItemTemplateId,
                ItemTemplateType = delayedDocumentItem.ItemTemplateType,
                Code = delayedDocumentItem.Code,
                UnitOfMeasurement = delayedDocumentItem.UnitOfMeasurement,
                DiscountPercentage = delayedDocumentItem.DiscountPercentage,
                Text = delayedDocumentItem.Text,
                VatRate = delayedDocumentItem.VatRate,
                IsVatIncluded = delayedDocumentItem.IsVatIncluded,
                Quantity = delayedDocumentItem.Quantity,
                UnitPrice = delayedDocumentItem.UnitPrice,
                Price = delayedDocumentItem.Price,
                Vat = delayedDocumentItem.Vat,
                IsStockItem = delayedDocumentItem.IsStockItem,
                ParentItemId = delayedDocumentItem.ParentItemId,
                RelationType = delayedDocumentItem.RelationType,
                AdditionalText = delayedDocumentItem.AdditionalText,
            };
            // EetItemType goes through SetEetItemType rather than the initializer, so it becomes
            // NotSet whenever EET is not in use at the current time.
            item.SetEetItemType(delayedDocumentItem.EetItemType);
            return item;
        }
    }
}
