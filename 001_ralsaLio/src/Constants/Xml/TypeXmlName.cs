/*
 * Holds XML names in the type namespace for shared values such as ids, price breakdowns, rounding,
 * payment type and stock figures. Each public XName combines the type namespace with a private
 * local-name constant. No bare string is exposed, so callers always work with fully qualified
 * names.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public static class TypeXmlName
    {
        private const string Id = "id";
        private const string InStock = "inStock";
        private const string NumberRequested = "numberRequested";
        private const string StockItem = "stockItem";
        private const string PaymentType = "paymentType";
        private const string ExSystemName = "exSystemName";
        private const string ExSystemText = "exSystemText";
        private const string UnitPrice = "unitPrice";
        /// <summary>
        /// The VAT suffix is upper-case in the XML and must stay so, because XName comparison is
        /// case-sensitive.
        /// </summary>
        private const string PriceVat = "priceVAT";
        private const string PriceNone = "priceNone";
        private const string PriceLow = "priceLow";
        private const string PriceLowVat = "priceLowVAT";
        private const string PriceHigh = "priceHigh";
        private const string PriceHighVat = "priceHighVAT";
        /// <summary>
        /// The XML uses the digit form "price3" and "price3VAT"; the fields spell it out as
        /// TypPriceThird and TypPriceThirdVat.
        /// </summary>
        private const string PriceThird = "price3";
        private const string PriceThirdVat = "price3VAT";
        private const string Round = "round";
        private const string PriceRound = "priceRound";

        /// <summary>
        /// The id name differs from the "id" names of the stock and category classes because its
        /// namespace differs.
        /// </summary>
        public static readonly XName TypId = XmlNamespace.TypNamespace + Id;
        public static readonly XName TypUnitPrice = XmlNamespace.TypNamespace + UnitPrice;
        public static readonly XName TypPriceVat = XmlNamespace.TypNamespace + PriceVat;
        public static readonly XName TypPriceNone = XmlNamespace.TypNamespace + PriceNone;
        public static readonly XName TypPriceLow = XmlNamespace.TypNamespace + PriceLow;
        public static readonly XName TypPriceLowVat = XmlNamespace.TypNamespace + PriceLowVat;
        public static readonly XName TypPriceHigh = XmlNamespace.TypNamespace + PriceHigh;
        public static readonly XName TypPriceHighVat = XmlNamespace.TypNamespace + PriceHighVat;
        public static readonly XName TypPriceThird = XmlNamespace.TypNamespace + PriceThird;
        public static readonly XName TypPriceThirdVat = XmlNamespace.TypNamespace + PriceThirdVat;
        public static readonly XName TypRound = XmlNamespace.TypNamespace + Round;
        public static readonly XName TypPriceRound = XmlNamespace.TypNamespace + PriceRound;
        public static readonly XName TypPaymentType = XmlNamespace.TypNamespace + PaymentType;

        public static readonly XName TypInStock = XmlNamespace.TypNamespace + InStock;
        public static readonly XName TypNumberRequested = XmlNamespace.TypNamespace + NumberRequested;
        public static readonly XName TypExSystemName = XmlNamespace.TypNamespace + ExSystemName;
        public static readonly XName TypExSystemText = XmlNamespace.TypNamespace + ExSystemText;
        /// <summary>
        /// Same local name as StockItemXmlName.StkStockItem, but a distinct XName because the
        /// namespace differs.
        /// </summary>
        public static readonly XName TypStockItem = XmlNamespace.TypNamespace + StockItem;
    }
}
