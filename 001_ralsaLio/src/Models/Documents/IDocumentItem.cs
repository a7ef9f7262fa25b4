/*
 * Document line item contract joining an Id entity and a templated item (template id, type,
 * quantity) with pricing, discount, VAT, text and parent fields.
 */
using Velsara.Calculations.Constants;
using System;

namespace ralsaLio.Models.Documents
{
    public interface IDocumentItem : Interfaces.IEntity, ITemplatedItem
    {
        string AdditionalText { get; set; }
        int? Centre { get; set; }

        string Code { get; set; }

        decimal DiscountPercentage { get; set; }

        bool IsItemTemplateDeleted { get; set; }

        bool IsSelected { get; set; }

        bool? IsStockItem { get; set; }

        bool IsVatIncluded { get; set; }

        Guid MasterId { get; set; }

        int? Operation { get; set; }

        /// <summary>
        /// Nullable, so an item may have no parent item.
        /// </summary>
        Guid? ParentItemId { get; set; }

        decimal Price { get; set; }

        /// <summary>
        /// PriceWithVat, ReverseCharge, AlredorVatRateType and TextShort are read-only in this
        /// contract; callers can read them but never set them.
        /// </summary>
        decimal PriceWithVat { get; }

        int RelationType { get; set; }

        bool ReverseCharge { get; }

        VatRateTypeEnum AlredorVatRateType { get; }

        string Text { get; set; }

        string TextShort { get; }

        string UnitOfMeasurement { get; set; }

        decimal UnitPrice { get; set; }

        decimal Vat { get; set; }

        int VatRate { get; set; }
    }
}
