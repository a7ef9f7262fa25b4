/*
 * Stores one document line as a row in the company database, linked to its parent document by
 * MasterId. An item is created either empty with defaults or by copying a DocumentItem field by
 * field, and a few values are computed for display.
 */
using System;
using ralsaLio.Database.Attributes;
using ralsaLio.Eet;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(DelayedDocumentItem))]
    public class DelayedDocumentItem : EntityBase, IDocumentItemBase, ITemplatedItem
    {
        public Guid MasterId { get; set; }
        public Guid? ItemTemplateId { get; set; }
        public int? ItemTemplateType { get; set; }
        [Ignore] public bool IsItemTemplateDeleted { get; set; }

        [MaxLength(64)] public string Code { get; set; }

        [MaxLength(10)] public string UnitOfMeasurement { get; set; }

        public decimal DiscountPercentage { get; set; }

        [MaxLength(90)] public string Text { get; set; }
        /// <summary>
        /// Shortens the text for display to at most 18 characters plus an ellipsis. A 25-character
        /// text becomes its first 18 characters followed by "…", while null or text of 18
        /// characters or fewer is returned unchanged.
        /// </summary>
        [Ignore] public string TextShort => Text == null || Text.Length <= 18 ? Text : Text.Substring(0, 18) + "…";
        public int VatRate { get; set; }
        public bool IsVatIncluded { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Vat { get; set; }
        /// <summary>
        /// Computed on every read from the stored Price and Vat, so a Price of 100 and a Vat of 21
        /// give 121; it has no setter.
        /// </summary>
        public decimal PriceWithVat => Price + Vat;

        public bool? IsStockItem { get; set; }
        public Guid? ParentItemId { get; set; }
        public int RelationType { get; set; }

        [MaxLength(90)] public string AdditionalText { get; set; }
        public EetItemType EetItemType { get; set; }

        /// <summary>
        /// A new item gets its own Id, an empty rather than null Text, and a quantity of one.
        /// </summary>
        public DelayedDocumentItem()
        {
            Id = Guid.NewGuid();
            Text = string.Empty;
            Quantity = decimal.One;
        }

        /// <summary>
        /// Copies every stored field except the identity: a fresh Id is generated, so the copy
        /// never shares its key with the source item. IsItemTemplateDeleted is not copied and keeps
        /// false.
        /// </summary>
        public DelayedDocumentItem(DocumentItem docItem)
        {
            Id = Guid.NewGuid();
            MasterId = docItem.MasterId;
            ItemTemplateId = docItem.ItemTemplateId;
            ItemTemplateType = docItem.ItemTemplateType;
            Code = docItem.Code;
            UnitOfMeasurement = docItem.UnitOfMeasurement;
            DiscountPercentage = docItem.DiscountPercentage;
            Text = docItem.Text;
            VatRate = docItem.VatRate;
            IsVatIncluded = docItem.IsVatIncluded;
            Quantity = docItem.Quantity;
            UnitPrice = docItem.UnitPrice;
            Price = docItem.Price;
            Vat = docItem.Vat;
            IsStockItem = docItem.IsStockItem;
            ParentItemId = docItem.ParentItemId;
            RelationType = docItem.RelationType;
            AdditionalText = docItem.AdditionalText;
            EetItemType = docItem.EetItemType;
        }
    }
}
