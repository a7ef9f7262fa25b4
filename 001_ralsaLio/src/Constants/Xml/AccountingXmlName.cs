/*
 * Qualified XML element names in the Asv namespace, formed by joining XmlNamespace.AsvNamespace
 * with each private local name.
 */
namespace ralsaLio.Constants.Xml
{
    using System.Xml.Linq;

    public class AccountingXmlName
    {
        private const string AccountingSalesVouchers = "accountingSalesVouchers";
        private const string RecordFilter = "recordFilter";

        public static readonly XName AsvAccountingSalesVouchers = XmlNamespace.AsvNamespace + AccountingSalesVouchers;
        public static readonly XName AsvRecordFilter = XmlNamespace.AsvNamespace + RecordFilter;
    }
}
