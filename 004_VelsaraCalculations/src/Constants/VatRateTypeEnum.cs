/*
 * Classifies VAT rates by kind, with values from ZeroVatRate at 0 to UnsetVatRate at 6.
 */
namespace Velsara.Calculations.Constants
{
    public enum VatRateTypeEnum
    {
        ZeroVatRate = 0,

        BasicVatRate = 1,

        FirstReducedVatRate = 2,

        SecondReducedVatRate = 3,

        HistoricalBasicVatRate = 4,

        HistoricalReducedVatRate = 5,

        UnsetVatRate = 6
    }
}
