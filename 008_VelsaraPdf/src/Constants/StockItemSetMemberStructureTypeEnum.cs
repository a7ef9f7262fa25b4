namespace Velsara.Pdf.Constants
{
    /// <summary>
    /// Relation type of a document item that belongs to a parent item (set or bill of materials).
    /// </summary>
    public enum StockItemSetMemberStructureTypeEnum
    {
        StockSetItem = 2,

        BOMItems = 3,
    }
}
