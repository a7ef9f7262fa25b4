/*
 * Names the elements of a numerical-series list. The list item, LstNumericSeries, is in
 * XmlNamespace.LstNamespace, while the header and its fields use XmlNamespace.NmsNamespace. Every
 * member visible outside the class is a static readonly XName, built from a private constant or a
 * literal when the class is first used.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class NumericalSeriesXmlName
    {
        /// <summary>
        /// The member is called NumericSeries, but the value is "numericalSeries"; only the value
        /// matters when matching.
        /// </summary>
        private const string NumericSeries = "numericalSeries";
        private const string Year = "year";
        private const string Prefix = "prefix";
        private const string Number = "number";
        private const string NumericalSeriesHeader = "numericalSeriesHeader";
        private const string PeriodAccountUnit = "periodAccountUnit";
        private const string DateFrom = "dateFrom";
        private const string DateTill = "dateTill";
        /// <summary>
        /// The local name is "typeOfDocument", so a search for "documentType" would not find this
        /// element.
        /// </summary>
        private const string DocumentType = "typeOfDocument";
        private const string Period = "period";
        private const string CashBox = "cashbox";
        private const string TopNumber = "topNumber";

        /// <summary>
        /// This is the only Lst-namespace name in the class; elements are told apart by namespace
        /// as well as by local name.
        /// </summary>
        public static readonly XName LstNumericSeries = XmlNamespace.LstNamespace + NumericSeries;
        public static readonly XName NmsNumericalSeriesHeader = XmlNamespace.NmsNamespace + NumericalSeriesHeader;
        /// <summary>
        /// NmsId, NmsName and NmsAgenda are built from literals. Their local names also appear in
        /// other classes, such as PayId and PayName, but the Nms namespace keeps these XNames
        /// distinct.
        /// </summary>
        public static readonly XName NmsId = XmlNamespace.NmsNamespace + "id";
        public static readonly XName NmsPrefix = XmlNamespace.NmsNamespace + Prefix;
        public static readonly XName NmsNumber = XmlNamespace.NmsNamespace + Number;
        public static readonly XName NmsTopNumber = XmlNamespace.NmsNamespace + TopNumber;
        public static readonly XName NmsName = XmlNamespace.NmsNamespace + "name";
        public static readonly XName NmsYear = XmlNamespace.NmsNamespace + Year;
        public static readonly XName NmsPeriodAccountUnit = XmlNamespace.NmsNamespace + PeriodAccountUnit;
        public static readonly XName NmsDateFrom = XmlNamespace.NmsNamespace + DateFrom;
        public static readonly XName NmsDateTill = XmlNamespace.NmsNamespace + DateTill;
        public static readonly XName NmsAgenda = XmlNamespace.NmsNamespace + "agenda";
        public static readonly XName NmsDocumentType = XmlNamespace.NmsNamespace + DocumentType;
        public static readonly XName NmsPeriod = XmlNamespace.NmsNamespace + Period;
        public static readonly XName NmsCashBox = XmlNamespace.NmsNamespace + CashBox;
    }
}
