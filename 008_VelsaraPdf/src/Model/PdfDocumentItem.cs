namespace Velsara.Pdf.Model
{
    /// <summary>
    /// One row of an invoice-like document as printed; a set or bill-of-materials parent may carry
    /// the amounts of its children.
    /// </summary>
    public class PdfDocumentItem
    {
        public string Code { get; set; }

        public string Text { get; set; }

        public string Note { get; set; }

        public decimal Quantity { get; set; }

        public string Unit { get; set; }

        public decimal UnitPrice { get; set; }

        public bool IsVatIncluded { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// Price without VAT.
        /// </summary>
        public decimal Price { get; set; }

        public decimal PriceVat { get; set; }

        /// <summary>
        /// VAT rate sort (0 zero, 1 base, 2 and 3 reduced).
        /// </summary>
        public int VatRate { get; set; }

        /// <summary>
        /// Kind of the stock item; 4 and 6 are parents of a set or bill of materials.
        /// </summary>
        public int? ItemTemplateType { get; set; }

        /// <summary>
        /// Relation to a parent item, see StockItemSetMemberStructureTypeEnum.
        /// </summary>
        public int RelationType { get; set; }

        /// <summary>
        /// Whether the children folded into this parent have their prices with VAT.
        /// </summary>
        public bool CompletOrSuiteItemsIsVatIncluded { get; set; }

        /// <summary>
        /// A parent whose children have different VAT rates: its children are printed on their own.
        /// </summary>
        public bool IsCompletOrSuiteWithChildrenInDifferentVatRate { get; set; }

        /// <summary>
        /// A child of such a parent, printed on its own.
        /// </summary>
        public bool HasCompletOrSuiteRelationWithDifferentVatRate { get; set; }
    }
}
