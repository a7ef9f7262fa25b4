/*
 * VAT rate kinds, ZeroVatRate through ParkingVatRate, numbered 0 to 5.
 */
namespace ralsaLio.Constants
{
    public enum VatSortType
    {
        ZeroVatRate,
        BaseVatRate,
        CutVatRate,
        CutVatRate2,
        SuperCutVatRate,
        ParkingVatRate,
    }
}
