namespace ralsaLio.Eet.Extensions
{
    using Velsara.Common.Extensions;
    using EetItemType = Velsara.Eet.Constants.AlredorEetItemType;

    /// <summary>
    /// Converts enum EetItemType to its valid value.
    /// </summary>
    public static class EetItemTypeExtensions
    {
        /// <summary>
        /// Base rate is not required and should be ignored, if <paramref name="eetItemType"/> is EetItemType UsedGoodsBasicVatRate,UsedGoodsFirstReducedVatRate,UsedGoodsSecondReducedVatRate,Exempt.
        /// </summary>
        ///
        /// <param name="eetItemType">Value of the EetItemType enum.</param>
        public static bool IsZeroVatRateRequired(this EetItemType eetItemType)
        {
            // Used goods and exempt items are reported without a VAT rate, so these four types
            // require a zero rate.
            return eetItemType.In(EetItemType.UsedGoodsBasicVatRate, EetItemType.UsedGoodsFirstReducedVatRate, EetItemType.UsedGoodsSecondReducedVatRate, EetItemType.Exempt);
        }
    }
}
