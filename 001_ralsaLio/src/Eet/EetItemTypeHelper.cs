namespace ralsaLio.Eet
{
    internal static class EetItemTypeHelper
    {
        /// <summary>
        /// A new array is built on each read, so callers cannot alter the shared list.
        /// </summary>
        internal static EetItemType[] VatPayerUnsupportedEetItemTypes
        {
            get
            {
                return new EetItemType[]
                {
                    EetItemType.TravelService,
                };
            }
        }

        /// <summary>
        /// Used goods at any VAT rate and travel services cannot be reported by non-VAT payers.
        /// </summary>
        internal static EetItemType[] NotVatPayerUnsupportedEetItemTypes
        {
            get
            {
                return new EetItemType[]
                {
                    EetItemType.UsedGoodsBasicVatRate,
                    EetItemType.UsedGoodsFirstReducedVatRate,
                    EetItemType.UsedGoodsSecondReducedVatRate,
                    EetItemType.TravelService,
                };
            }
        }
    }
}
