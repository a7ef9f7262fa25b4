namespace Velsara.Print.TextFormatting.Tables.Constants
{
    public enum PrintableTableCellAlignmentEnum
    {
        /// <summary>
        /// Content within cell is aligned to left
        /// </summary>
        Left,

        /// <summary>
        /// Content within cell is aligned to right
        /// </summary>
        Right
    }
}
