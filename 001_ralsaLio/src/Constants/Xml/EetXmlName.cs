/*
 * Holds the element names for one block of a response document. One name, ProEet, is in
 * XmlNamespace.ProNamespace, and all the others are in XmlNamespace.TypNamespace. Private string
 * constants supply the local names, and static readonly XName fields pair them with a namespace
 * when the class is first used. Other code can therefore reach these names only through the XName
 * fields. A namespace is part of an XName, so the Typ fields match only elements in that
 * namespace, even where the same local name appears elsewhere.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class EetXmlName
    {
        /// <summary>
        /// Several values here are all capitals or mixed case ("EET", "PKP", "BKP", "FIK",
        /// "VATBasic"). XML names are case-sensitive, so these values must keep exactly this
        /// casing.
        /// </summary>
        private const string Eet = "EET";
        private const string StateEet = "stateEET";
        private const string DetailEet = "detailEET";
        private const string NumberOfDocument = "numberOfDocument";
        private const string DateOfSale = "dateOfSale";
        private const string Pkp = "PKP";
        private const string Bkp = "BKP";
        /// <summary>
        /// The member is spelled Fic, but the local name is "FIK"; only the string value is used in
        /// lookups.
        /// </summary>
        private const string Fic = "FIK";
        /// <summary>
        /// CompanyXmlName.KasaEst uses the same local name, but TypEstablishment below puts it in
        /// the Typ namespace, so each name matches a different element.
        /// </summary>
        private const string Establishment = "establishment";
        private const string CashDevice = "cashDevice";
        private const string Mode = "mode";
        private const string DateOfSend = "dateOfSend";
        private const string DateOfAcceptance = "dateOfAcceptance";
        private const string TestMode = "testMode";
        private const string VatIdOfPayer = "VATIdOfPayer";
        private const string PriceExempt = "priceExempt";
        private const string PriceBasic = "priceBasic";
        private const string VatBasic = "VATBasic";
        private const string PriceReduced = "priceReduced";
        private const string VatReduced = "VATReduced";
        private const string PriceSecondReduced = "priceSecondReduced";
        private const string VatSecondReduced = "VATSecondReduced";
        private const string TravelService = "travelService";
        private const string UsedGoodsBasic = "usedGoodsBasic";
        private const string UsedGoodsFirstReduced = "usedGoodsFirstReduced";
        private const string UsedGoodsSecondReduced = "usedGoodsSecondReduced";
        private const string ForApply = "forApply";
        private const string Apply = "apply";

        /// <summary>
        /// This is the only Pro-namespace name in this class; SaleVoucherXmlName builds all of its
        /// names in the same namespace.
        /// </summary>
        public static readonly XName ProEet = XmlNamespace.ProNamespace + Eet;

        /// <summary>
        /// All the remaining fields use the Typ namespace, so an element with the same local name
        /// in any other namespace will not match them.
        /// </summary>
        public static readonly XName TypStateEet = XmlNamespace.TypNamespace + StateEet;
        public static readonly XName TypDetailEet = XmlNamespace.TypNamespace + DetailEet;
        public static readonly XName TypNumberOfDocument = XmlNamespace.TypNamespace + NumberOfDocument;
        public static readonly XName TypDateOfSale = XmlNamespace.TypNamespace + DateOfSale;
        public static readonly XName TypPkp = XmlNamespace.TypNamespace + Pkp;
        public static readonly XName TypBkp = XmlNamespace.TypNamespace + Bkp;
        public static readonly XName TypFic = XmlNamespace.TypNamespace + Fic;
        public static readonly XName TypEstablishment = XmlNamespace.TypNamespace + Establishment;
        public static readonly XName TypCashDevice = XmlNamespace.TypNamespace + CashDevice;
        public static readonly XName TypMode = XmlNamespace.TypNamespace + Mode;
        public static readonly XName TypDateOfSend = XmlNamespace.TypNamespace + DateOfSend;
        public static readonly XName TypDateOfAcceptance = XmlNamespace.TypNamespace + DateOfAcceptance;
        public static readonly XName TypTestMode = XmlNamespace.TypNamespace + TestMode;
        public static readonly XName TypVatIdOfPayer = XmlNamespace.TypNamespace + VatIdOfPayer;
        /// <summary>
        /// The price and VAT names come in pairs for the basic, reduced and second-reduced rates;
        /// priceExempt has no VAT partner.
        /// </summary>
        public static readonly XName TypPriceExempt = XmlNamespace.TypNamespace + PriceExempt;
        public static readonly XName TypPriceBasic = XmlNamespace.TypNamespace + PriceBasic;
        public static readonly XName TypVatBasic = XmlNamespace.TypNamespace + VatBasic;
        public static readonly XName TypPriceReduced = XmlNamespace.TypNamespace + PriceReduced;
        public static readonly XName TypVatReduced = XmlNamespace.TypNamespace + VatReduced;
        public static readonly XName TypPriceSecondReduced = XmlNamespace.TypNamespace + PriceSecondReduced;
        public static readonly XName TypVatSecondReduced = XmlNamespace.TypNamespace + VatSecondReduced;
        public static readonly XName TypTravelService = XmlNamespace.TypNamespace + TravelService;
        public static readonly XName TypUsedGoodsBasic = XmlNamespace.TypNamespace + UsedGoodsBasic;
        public static readonly XName TypUsedGoodsFirstReduced = XmlNamespace.TypNamespace + UsedGoodsFirstReduced;
        public static readonly XName TypUsedGoodsSecondReduced = XmlNamespace.TypNamespace + UsedGoodsSecondReduced;
        public static readonly XName TypForApply = XmlNamespace.TypNamespace + ForApply;
        public static readonly XName TypApply = XmlNamespace.TypNamespace + Apply;
    }
}
