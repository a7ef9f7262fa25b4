/*
 * Two-way mapping between VAT rate kinds and their XML string forms. GetVatSortType reads a
 * string, and GetXmlType takes the enum's integer value and returns a string; both throw
 * ArgumentOutOfRangeException for anything unmapped. The round trip is not symmetric for "": it
 * reads as ZeroVatRate, which writes back as "none".
 */
namespace ralsaLio.Constants
{
    using System;

    public class VatSortTypeXml
    {
        private const string NotDefinedVatSortType = "";
        private const string NoneVatSortTypeName = "none";
        private const string HighVatSortTypeName = "high";
        private const string LowVatSortTypeName = "low";
        private const string ThirdVatSortTypeName = "third";
        private const string HistoryHighVatSortTypeName = "historyHigh";
        private const string HistoryThirdVatSortTypeName = "historyThird";

        /// <summary>
        /// Matching is exact and case-sensitive, so "High" throws; a null type matches no case,
        /// falls to default and throws too.
        /// </summary>
        public static VatSortType GetVatSortType(string type)
        {
            switch (type)
            {
                case NoneVatSortTypeName:
                case NotDefinedVatSortType:
                    return VatSortType.ZeroVatRate;

                case HighVatSortTypeName:
                    return VatSortType.BaseVatRate;

                case LowVatSortTypeName:
                    return VatSortType.CutVatRate;

                case ThirdVatSortTypeName:
                    return VatSortType.CutVatRate2;

                case HistoryHighVatSortTypeName:
                    return VatSortType.SuperCutVatRate;

                case HistoryThirdVatSortTypeName:
                    return VatSortType.ParkingVatRate;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Takes an int so a raw stored value can be passed; any int outside the six cases throws.
        /// </summary>
        public static string GetXmlType(int vatSortType)
        {
            switch (vatSortType)
            {
                case (int)VatSortType.ZeroVatRate:
                    return NoneVatSortTypeName;

                case (int)VatSortType.BaseVatRate:
                    return HighVatSortTypeName;

                case (int)VatSortType.CutVatRate:
                    return LowVatSortTypeName;

                case (int)VatSortType.CutVatRate2:
                    return ThirdVatSortTypeName;

                case (int)VatSortType.SuperCutVatRate:
                    return HistoryHighVatSortTypeName;

                case (int)VatSortType.ParkingVatRate:
                    return HistoryThirdVatSortTypeName;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
