using System;
using Velsara.Eet.Constants;

namespace ralsaLio.Eet
{
    /// <summary>
    /// EET item type as the accounting program's XML writes it: the member name starting with a
    /// small letter, e.g. "usedGoodsBasicVatRate".
    /// </summary>
    public static class PhEetItemConverter
    {
        /// <summary>
        /// A missing or unknown value reads as NotSet.
        /// </summary>
        public static AlredorEetItemType Convert(string phEetItem)
        {
            foreach (AlredorEetItemType eetItemType in Enum.GetValues(typeof(AlredorEetItemType)))
            {
                if (ConvertBack(eetItemType) == phEetItem)
                {
                    return eetItemType;
                }
            }

            return AlredorEetItemType.NotSet;
        }

        public static string ConvertBack(AlredorEetItemType eetItemType)
        {
            var name = eetItemType.ToString();
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
