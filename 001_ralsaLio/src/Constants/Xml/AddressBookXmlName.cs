/*
 * XName values for address-book XML elements. Each public field joins an XmlNamespace member with
 * a local name. Most use the Adb namespace, reusing shared local names from CommonXmlName for the
 * id and contact fields, and one uses LAdb. An XName is a namespace plus a local name, so
 * AdbAddressBook and LAdbAddressBook share the local name "addressbook" but are different names,
 * and a lookup by one will not find an element in the other namespace.
 */
namespace ralsaLio.Constants.Xml
{
    using System.Xml.Linq;

    public class AddressBookXmlName
    {
        /// <summary>
        /// Local names are case-sensitive and must match the documents exactly, e.g. "priceIDS" and
        /// "intNote" keep their spelling.
        /// </summary>
        private const string AddressBookHeader = "addressbookHeader";
        private const string AddressBook = "addressbook";
        private const string PriceIds = "priceIDS";
        private const string AddressBookResponse = "addressbookResponse";
        private const string ActionType = "actionType";
        private const string Add = "add";
        private const string Identity = "identity";
        private const string AdGroup = "adGroup";
        private const string AdKey = "adKey";
        private const string Message = "message";
        private const string Note = "note";
        private const string Centre = "centre";
        private const string Activity = "activity";
        private const string Contract = "contract";
        private const string Maturity = "maturity";
        private const string InternalNote = "intNote";

        /// <summary>
        /// The CommonXmlName members used here are const strings, which are compile-time values, so
        /// their initialization order does not affect these fields.
        /// </summary>
        public static readonly XName AdbAddressBookHeader = XmlNamespace.AdbNamespace + AddressBookHeader;
        public static readonly XName AdbId = XmlNamespace.AdbNamespace + CommonXmlName.Id;
        public static readonly XName AdbEmail = XmlNamespace.AdbNamespace + CommonXmlName.Email;
        /// <summary>
        /// Phone uses CommonXmlName.Phone ("phone") and Mobile uses CommonXmlName.Mobile ("mobil"),
        /// not the PhoneNumber or MobileNumber constants.
        /// </summary>
        public static readonly XName AdbPhone = XmlNamespace.AdbNamespace + CommonXmlName.Phone;
        public static readonly XName AdbMobile = XmlNamespace.AdbNamespace + CommonXmlName.Mobile;
        public static readonly XName AdbFax = XmlNamespace.AdbNamespace + CommonXmlName.Fax;
        public static readonly XName AdbWeb = XmlNamespace.AdbNamespace + CommonXmlName.Web;
        public static readonly XName AdbPriceIds = XmlNamespace.AdbNamespace + PriceIds;
        public static readonly XName AdbAddressBookResponse = XmlNamespace.AdbNamespace + AddressBookResponse;
        public static readonly XName AdbAddressBook = XmlNamespace.AdbNamespace + AddressBook;
        public static readonly XName AdbActionType = XmlNamespace.AdbNamespace + ActionType;
        public static readonly XName AdbAdd = XmlNamespace.AdbNamespace + Add;
        public static readonly XName AdbIdentity = XmlNamespace.AdbNamespace + Identity;
        public static readonly XName AdbAdGroup = XmlNamespace.AdbNamespace + AdGroup;
        public static readonly XName AdbAdKey = XmlNamespace.AdbNamespace + AdKey;
        public static readonly XName AdbMessage = XmlNamespace.AdbNamespace + Message;
        public static readonly XName AdbNote = XmlNamespace.AdbNamespace + Note;
        public static readonly XName AdbCentre = XmlNamespace.AdbNamespace + Centre;
        public static readonly XName AdbActivity = XmlNamespace.AdbNamespace + Activity;
        public static readonly XName AdbContract = XmlNamespace.AdbNamespace + Contract;
        public static readonly XName AdbMaturity = XmlNamespace.AdbNamespace + Maturity;
        public static readonly XName AdbInternalNote = XmlNamespace.AdbNamespace + InternalNote;

        public static readonly XName LAdbAddressBook = XmlNamespace.LAdbNamespace + AddressBook;
    }
}
