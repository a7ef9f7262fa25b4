namespace Velsara.Pdf.Model
{
    /// <summary>
    /// One row of a bill of delivery.
    /// </summary>
    public class PdfBillOfDeliveryItem
    {
        public string Code { get; set; }

        public string Text { get; set; }

        public string Note { get; set; }

        public decimal Quantity { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Kind of the stock item; 4 and 6 are parents of a set or bill of materials.
        /// </summary>
        public int? ItemTemplateType { get; set; }

        /// <summary>
        /// Relation to a parent item, see StockItemSetMemberStructureTypeEnum.
        /// </summary>
        public int RelationType { get; set; }
    }
}
