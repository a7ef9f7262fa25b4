/*
 * A receipt item's EET item type drives a derived flag that says whether a zero VAT rate is
 * required. Both properties raise change notifications only when their value really changes.
 * Setting EetItemType updates the flag first and raises the flag's notification before its own. A
 * new item starts with its own Guid, empty text and quantity 1. Copy overwrites every listed
 * field, including Id, from another item. ConvertSuiteOrCompletToTextItem clears prices and VAT
 * and removes stock status when the template type is Suite or Complet. For any other type, or when
 * no type is set, it leaves the item unchanged.
 */
using System;
using ralsaLio.Database.Attributes;
using ralsaLio.Eet;
using ralsaLio.Eet.Extensions;
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Eet.Constants;
using Velsara.Eet.Models.Interfaces;

namespace ralsaLio.Models.Documents.SaleVoucher
{
    /// <summary>
    /// Receipt line item stored in the company database; also exposed to the EET layer through
    /// IAlredorEetDocumentItem.
    /// </summary>
    [CompanyDatabase]
    [Table("DocumentItem")]
    public class DocumentItem : DocumentItemBase, IAlredorEetDocumentItem
    {
        private EetItemType eetItemType;
        private bool isZeroVatRateRequiredByEetItemType;

        public override EetItemType EetItemType
        {
            get => eetItemType;
            set
            {
                if (eetItemType != value)
                {
                    eetItemType = value;
                    // The flag is recomputed only here, so its private setter is reached only
                    // through a change of EetItemType.
                    IsZeroVatRateSetByEetItemType = eetItemType.IsZeroVatRateRequired();
                    OnPropertyChanged(nameof(EetItemType));
                }
            }
        }

        /// <summary>
        /// Exposes EetItemType under the type the interface expects. It is not stored in the table.
        /// </summary>
        [Ignore]
        public AlredorEetItemType AlredorEetItemType => EetItemType;

        /// <summary>
        /// The backing field's name differs from this property's name; both refer to the same
        /// value.
        /// </summary>
        [Ignore]
        public bool IsZeroVatRateSetByEetItemType
        {
            get => isZeroVatRateRequiredByEetItemType;
            private set
            {
                if (isZeroVatRateRequiredByEetItemType != value)
                {
                    isZeroVatRateRequiredByEetItemType = value;
                    OnPropertyChanged(nameof(IsZeroVatRateSetByEetItemType));
                }
            }
        }

        public DocumentItem()
        {
            Id = Guid.NewGuid();
            Text = String.Empty;
            Quantity = 1;
        }

        [Obsolete("Use ralsaLio.Models.Extensions.DocumentItemExtensions.CreateCopy extension method.")]
        public void Copy(DocumentItem documentItem)
        {
            // The Id is copied too, so the copy shares its identity with the source and is not a
            // new record.
            this.Id = documentItem.Id;
            MasterId = documentItem.MasterId;
            ItemTemplateId = documentItem.ItemTemplateId;
            ItemTemplateType = documentItem.ItemTemplateType;
            Code = documentItem.Code;
            UnitOfMeasurement = documentItem.UnitOfMeasurement;
            DiscountPercentage = documentItem.DiscountPercentage;
            Text = documentItem.Text;
            VatRate = documentItem.VatRate;
            IsVatIncluded = documentItem.IsVatIncluded;
            Quantity = documentItem.Quantity;
            UnitPrice = documentItem.UnitPrice;
            Price = documentItem.Price;
            Vat = documentItem.Vat;
            IsStockItem = documentItem.IsStockItem;
            ParentItemId = documentItem.ParentItemId;
            RelationType = documentItem.RelationType;
            Centre = documentItem.Centre;
            Operation = documentItem.Operation;
            AdditionalText = documentItem.AdditionalText;

            // This is assigned through the property rather than the field, so the zero-VAT flag is
            // recomputed for the copied type.
            EetItemType = documentItem.EetItemType;
        }

        public void ConvertSuiteOrCompletToTextItem()
        {
            if (ItemTemplateType.HasValue)
            {
                // Both enum members are cast to int so they can be compared against the stored int
                // template type.
                if (ItemTemplateType.Value.In((int)Constants.StockItemType.Suite, (int)Constants.StockItemType.Complet))
                {
                    UnitPrice = 0.0m;
                    Price = 0.0m;
                    Vat = 0.0m;
                    // For example, a Complet item priced 100 at 21% VAT ends up with 0 price, 0
                    // VAT and a VatRate of 0, and it no longer counts as a stock item.
                    VatRate = 0;
                    IsStockItem = false;
                }
            }
        }
    }
}
