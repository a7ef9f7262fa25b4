/*
 * Provides XName values for a filter element and its children. Each one joins
 * XmlNamespace.FtrNamespace with a private local name when the class is first used.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class FilterXmlName
    {
        private const string Filter = "filter";
        private const string SelectedNumbers = "selectedNumbers";
        private const string Number = "number";
        private const string Ico = "ico";
        private const string Dic = "dic";
        private const string Company = "company";
        private const string Name = "name";

        public static readonly XName FtrFilter = XmlNamespace.FtrNamespace + Filter;
        public static readonly XName FtrSelectedNumbers = XmlNamespace.FtrNamespace + SelectedNumbers;
        public static readonly XName FtrNumber = XmlNamespace.FtrNamespace + Number;
        public static readonly XName FtrIco = XmlNamespace.FtrNamespace + Ico;
        public static readonly XName FtrDic = XmlNamespace.FtrNamespace + Dic;
        /// <summary>
        /// FtrCompany shares its local name with CompanyXmlName.KasaCompany, but the Ftr namespace
        /// makes the two XNames unequal, so each matches only its own element.
        /// </summary>
        public static readonly XName FtrCompany = XmlNamespace.FtrNamespace + Company;
        public static readonly XName FtrName = XmlNamespace.FtrNamespace + Name;
    }
}
