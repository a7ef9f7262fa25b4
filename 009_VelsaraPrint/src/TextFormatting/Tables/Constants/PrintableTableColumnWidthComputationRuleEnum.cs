namespace Velsara.Print.TextFormatting.Tables.Constants
{
    /// <summary>
    /// Chooses whether columns shrink to their content or stretch to the full line width.
    /// </summary>
    public enum PrintableTableColumnWidthComputationRuleEnum
    {
        /// <summary>
        /// Sum of cells widths will not be greater than available width.
        /// </summary>
        FillNeededSpace,

        /// <summary>
        /// Sum of cells widths will always equal to available width.
        /// </summary>
        FillAvailableSpace
    }
}
