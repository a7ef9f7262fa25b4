using System;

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
        public static EetItemType Convert(string phEetItem)
        {
            foreach (EetItemType eetItemType in Enum.GetValues(typeof(EetItemType)))
            {
                if (ConvertBack(eetItemType) == phEetItem)
                {
                    return eetItemType;
                }
            }

            return EetItemType.NotSet;
        }

        public static string ConvertBack(EetItemType eetItemType)
        {
            var name = eetItemType.ToString();
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
