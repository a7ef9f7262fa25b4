/*
 * Accounting modes: single entry or one of three double-entry variants.
 */
namespace ralsaLio.Constants
{
    public enum AccountancyType
    {
        SingleEntry,
        DoubleEntry,
        DoubleEntryNonProfit,
        DoubleEntryAllowance,
    }
}
