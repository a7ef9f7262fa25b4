/*
 * Provides the XNames for item selling prices, all in XmlNamespace.LstNamespace, built once when
 * the class is first used. LstId, LstCode and LstName come from literals, and the rest come from
 * private constants.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Constants.Xml
{
    public class SellingPriceXmlName
    {
        private const string ItemSellingPrice = "itemSellingPrice";
        private const string PriceType = "priceType";
        private const string DiscountValidity = "discountValidity";
        private const string Margin = "margin";
        private const string Rebate = "rebate";
        private const string DiscountPercentage = "discountPercentage";
        private const string Calculation = "calculation";
        private const string Rounding = "rounding";
        private const string Currency = "currency";
        private const string Rate = "rate";
        private const string DateFrom = "dateFrom";
        private const string DateTill = "dateTill";

        public static readonly XName LstItemSellingPrice = XmlNamespace.LstNamespace + ItemSellingPrice;
        /// <summary>
        /// These fields share local names with NmsId, PayId and similar fields in other classes,
        /// but only an element in the Lst namespace matches these.
        /// </summary>
        public static readonly XName LstId = XmlNamespace.LstNamespace + "id";
        public static readonly XName LstCode = XmlNamespace.LstNamespace + "code";
        public static readonly XName LstName = XmlNamespace.LstNamespace + "name";
        public static readonly XName LstPriceType = XmlNamespace.LstNamespace + PriceType;
        public static readonly XName LstDiscountValidity = XmlNamespace.LstNamespace + DiscountValidity;
        public static readonly XName LstMargin = XmlNamespace.LstNamespace + Margin;
        public static readonly XName LstRebate = XmlNamespace.LstNamespace + Rebate;
        public static readonly XName LstDiscountPercentage = XmlNamespace.LstNamespace + DiscountPercentage;
        public static readonly XName LstCalculation = XmlNamespace.LstNamespace + Calculation;
        public static readonly XName LstRounding = XmlNamespace.LstNamespace + Rounding;
        public static readonly XName LstCurrency = XmlNamespace.LstNamespace + Currency;
        /// <summary>
        /// LstRate has the same local name as PayRate and ProRate; only the namespace tells them
        /// apart.
        /// </summary>
        public static readonly XName LstRate = XmlNamespace.LstNamespace + Rate;
        /// <summary>
        /// LstDateFrom and LstDateTill have the same local names as NmsDateFrom and NmsDateTill and
        /// differ from them only in namespace.
        /// </summary>
        public static readonly XName LstDateFrom = XmlNamespace.LstNamespace + DateFrom;
        public static readonly XName LstDateTill = XmlNamespace.LstNamespace + DateTill;
    }
}
