/*
 * Enumerates supported VAT rounding types as fixed integer values, from None at zero up to seven.
 */
namespace Velsara.Calculations.Rounding.Enums
{
    public enum SupportedVatRoundingTypeEnum
    {
        None = 0,
        Math2TenthEveryItem = 1,
        Math2HalfEveryItem = 2,
        Math2IntEveryItem = 3,
        NoneEveryRate = 4,
        Math2TenthEveryRate = 5,
        Math2HalfEveryRate = 6,
        Math2IntEveryRate = 7
    }
}
