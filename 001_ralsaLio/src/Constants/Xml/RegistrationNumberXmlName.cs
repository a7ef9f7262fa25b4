/*
 * Builds XNames for registration-number records in a namespace declared inside this class, rather
 * than one taken from XmlNamespace.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    internal class RegistrationNumberXmlName
    {
        /// <summary>
        /// Static field initializers run in textual order, so this field must stay above the XName
        /// fields that use it. If it were moved below them, they would read it before it is
        /// assigned.
        /// </summary>
        private static readonly XNamespace Namespace = "http://www.velsara.cz/schema/version_2/registrationNumber.xsd";
        /// <summary>
        /// This constant is public, so the header's bare local name can be used without the
        /// namespace.
        /// </summary>
        public const string RegistrationNumberHeader = "registrationNumberHeader";
        private const string Id = "id";
        private const string RegNumber = "regNumber";
        private const string StockItem = "stockItem";
        private const string Count = "count";
        private const string Reclamation = "reclamation";
        private const string Service = "service";
        private const string ExpirationDate = "expirationDate";

        public static readonly XName RgnRegistrationNumberHeader = Namespace + RegistrationNumberHeader;
        public static readonly XName RgnId = Namespace + Id;
        public static readonly XName RgnRegNumber = Namespace + RegNumber;
        public static readonly XName RgnStockItem = Namespace + StockItem;
        public static readonly XName RgnCount = Namespace + Count;
        public static readonly XName RgnReclamation = Namespace + Reclamation;
        public static readonly XName RgnService = Namespace + Service;
        public static readonly XName RgnExpirationDate = Namespace + ExpirationDate;
    }
}
