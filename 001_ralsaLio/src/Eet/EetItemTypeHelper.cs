/*
 * Lists the EET item types that each taxpayer kind cannot use. VAT payers cannot use
 * TravelService. Non-payers also cannot use the three used-goods VAT rate types. Each property
 * read builds a new array, so a caller can change the returned array without affecting later
 * reads.
 */
using Velsara.Eet.Constants;

namespace ralsaLio.Eet
{
    internal static class EetItemTypeHelper
    {
        internal static AlredorEetItemType[] VatPayerUnsupportedEetItemTypes
        {
            get
            {
                return new AlredorEetItemType[]
                {
                    AlredorEetItemType.TravelService,
                };
            }
        }

        internal static AlredorEetItemType[] NotVatPayerUnsupportedEetItemTypes
        {
            get
            {
                return new AlredorEetItemType[]
                {
                    AlredorEetItemType.UsedGoodsBasicVatRate,
                    AlredorEetItemType.UsedGoodsFirstReducedVatRate,
                    AlredorEetItemType.UsedGoodsSecondReducedVatRate,
                    AlredorEetItemType.TravelService,
                };
            }
        }
    }
}
