/*
 * Declares the XML namespaces, one per schema, that the name classes combine with local names to
 * build XNames. Names match only when the namespace string is identical, so editing one value
 * changes every XName built from it.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class XmlNamespace
    {
        /// <summary>
        /// A string converts to XNamespace implicitly. Equal strings give the same XNamespace
        /// instance, so a namespace read from a document matches these fields.
        /// </summary>
        public static readonly XNamespace DatNamespace = "http://www.velsara.cz/schema/version_2/data.xsd";
        public static readonly XNamespace ProNamespace = "http://www.velsara.cz/schema/version_2/prodejka.xsd";
        public static readonly XNamespace TypNamespace = "http://www.velsara.cz/schema/version_2/type.xsd";
        public static readonly XNamespace AdbNamespace = "http://www.velsara.cz/schema/version_2/addressbook.xsd";
        public static readonly XNamespace StkNamespace = "http://www.velsara.cz/schema/version_2/stock.xsd";
        public static readonly XNamespace CtgNamespace = "http://www.velsara.cz/schema/version_2/category.xsd";
        /// <summary>
        /// LStkNamespace and LstNamespace are separate namespaces. StockItemXmlName uses the first
        /// only for its stock element, and the warehouse category and division classes use the
        /// second.
        /// </summary>
        public static readonly XNamespace LStkNamespace = "http://www.velsara.cz/schema/version_2/list_stock.xsd";
        public static readonly XNamespace LAdbNamespace = "http://www.velsara.cz/schema/version_2/list_addBook.xsd";
        public static readonly XNamespace LstNamespace = "http://www.velsara.cz/schema/version_2/list.xsd";
        public static readonly XNamespace PayNamespace = "http://www.velsara.cz/schema/version_2/payment.xsd";
        public static readonly XNamespace NmsNamespace = "http://www.velsara.cz/schema/version_2/numericalSeries.xsd";
        public static readonly XNamespace KasaNamespace = "http://www.velsara.cz/schema/version_2/ralsaLio.xsd";
        /// <summary>
        /// The response namespaces that follow share the common prefix and differ only in the
        /// schema file name.
        /// </summary>
        public static readonly XNamespace RspNamespace = "http://www.velsara.cz/schema/version_2/response.xsd";
        public static readonly XNamespace RdcNamespace = "http://www.velsara.cz/schema/version_2/documentresponse.xsd";
        public static readonly XNamespace BkaNamespace = "http://www.velsara.cz/schema/version_2/bankAccount.xsd";
        public static readonly XNamespace AfpNamespace = "http://www.velsara.cz/schema/version_2/accountingFormOfPayment.xsd";
        public static readonly XNamespace AsvNamespace = "http://www.velsara.cz/schema/version_2/accountingSalesVouchers.xsd";
        public static readonly XNamespace FtrNamespace = "http://www.velsara.cz/schema/version_2/filter.xsd";
        public static readonly XNamespace VydNamespace = "http://www.velsara.cz/schema/version_2/vydejka.xsd";
    }
}
