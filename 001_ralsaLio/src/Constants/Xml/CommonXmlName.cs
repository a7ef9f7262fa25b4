/*
 * Shared XML local names and namespace-qualified XName values used across the document formats.
 * Public const strings let other classes build their own names, as the address-book, bank-account
 * and cash-box classes do with Id, Ids, Email and Agenda; private ones are used only here. The
 * XName fields join these local names with the Dat, Typ, Lst, Rsp and Rdc namespaces of
 * XmlNamespace, so one local name can yield several distinct XNames, e.g. "id" as both TypId and
 * RdcId.
 */
namespace ralsaLio.Constants.Xml
{
    using System.Xml.Linq;

    public class CommonXmlName
    {
        // NO PREFIX
        public const string Version = "version";

        public const string ExtId = "extId";
        public const string Application = "application";
        public const string DataPack = "dataPack";
        public const string DataPackItem = "dataPackItem";
        public const string Id = "id";
        public const string Ids = "ids";
        public const string Address = "address";
        /// <summary>
        /// Several values differ from their field names: IdentificationNumber is "ico",
        /// TaxIdentificationNumber is "dic" and IsVatIncluded is "payVat", so match elements by the
        /// value.
        /// </summary>
        public const string IdentificationNumber = "ico";
        public const string TaxIdentificationNumber = "dic";
        public const string Key = "key";
        public const string Company = "company";
        public const string CompanyName = "companyName";
        public const string Name = "name";
        /// <summary>
        /// Surname, Number, Www, MobilPhone and the Rdc-only names are private and reachable only
        /// through their Typ or Rdc XName fields.
        /// </summary>
        private const string Surname = "surname";
        public const string Division = "division";
        public const string City = "city";
        public const string Street = "street";
        private const string Number = "number";
        public const string Zip = "zip";
        public const string Country = "country";
        /// <summary>
        /// Web ("web") and Www ("www") are distinct names; only Www gets a Typ XName here, while
        /// Web is used by the address-book class.
        /// </summary>
        public const string Web = "web";
        private const string Www = "www";
        public const string Email = "email";
        public const string Fax = "fax";
        /// <summary>
        /// Four phone-like names exist side by side: mobileNumber, phoneNumber, mobil and
        /// mobilPhone. As XML names they are not interchangeable, so use the one the target element
        /// has.
        /// </summary>
        public const string MobileNumber = "mobileNumber";
        public const string PhoneNumber = "phoneNumber";
        public const string Mobile = "mobil";
        public const string Phone = "phone";
        private const string MobilPhone = "mobilPhone";
        public const string Code = "code";
        public const string Price = "price";
        public const string Description = "description";
        public const string ItemCentre = "itemCentre";
        public const string ItemActivity = "itemActivity";
        public const string Text = "text";
        public const string IsVatIncluded = "payVat";
        public const string State = "state";
        public const string Errno = "errno";
        public const string Detail = "detail";
        public const string Note = "note";
        public const string InternalNote = "intNote";
        public const string Agenda = "agenda";
        /// <summary>
        /// ResponsePack is private while ResponsePackItem is public, so only the item's bare name
        /// is available outside.
        /// </summary>
        private const string ResponsePack = "responsePack";
        public const string ProgramVersion = "programVersion";
        public const string ResponsePackItem = "responsePackItem";

        // Receipt Detail
        private const string ValueRequested = "valueRequested";

        private const string ValueProduced = "valueProduced";
        private const string ProducedDetails = "producedDetails";
        public const string LinkToAddress = "linkToAddress";
        /// <summary>
        /// XPath keeps its capital letters; like every XML name, the value is case-sensitive.
        /// </summary>
        public const string XPath = "XPath";
        public const string InsertAttachStock = "insertAttachStock";

        public static readonly XName DatDataPack = XmlNamespace.DatNamespace + DataPack;
        public static readonly XName DatDataPackItem = XmlNamespace.DatNamespace + DataPackItem;
        /// <summary>
        /// TypAddressElement and TypAddress are built from the same two parts, so they are equal
        /// XName values and interchangeable in lookups.
        /// </summary>
        public static readonly XName TypAddressElement = XmlNamespace.TypNamespace + Address;
        public static readonly XName TypExtId = XmlNamespace.TypNamespace + ExtId;
        public static readonly XName TypAddress = XmlNamespace.TypNamespace + Address;
        public static readonly XName TypCompany = XmlNamespace.TypNamespace + Company;
        public static readonly XName TypDivision = XmlNamespace.TypNamespace + Division;
        public static readonly XName TypName = XmlNamespace.TypNamespace + Name;
        public static readonly XName TypSurname = XmlNamespace.TypNamespace + Surname;
        public static readonly XName TypStreet = XmlNamespace.TypNamespace + Street;
        public static readonly XName TypNumber = XmlNamespace.TypNamespace + Number;
        public static readonly XName TypCity = XmlNamespace.TypNamespace + City;
        public static readonly XName TypZip = XmlNamespace.TypNamespace + Zip;
        public static readonly XName TypCountry = XmlNamespace.TypNamespace + Country;
        public static readonly XName TypIdentificationNumber = XmlNamespace.TypNamespace + IdentificationNumber;
        public static readonly XName TypTaxIdentificationNumber = XmlNamespace.TypNamespace + TaxIdentificationNumber;
        public static readonly XName TypId = XmlNamespace.TypNamespace + Id;
        public static readonly XName TypPrice = XmlNamespace.TypNamespace + Price;
        public static readonly XName TypIds = XmlNamespace.TypNamespace + Ids;
        public static readonly XName TypPhone = XmlNamespace.TypNamespace + Phone;
        public static readonly XName TypMobilPhone = XmlNamespace.TypNamespace + MobilPhone;
        public static readonly XName TypFax = XmlNamespace.TypNamespace + Fax;
        public static readonly XName TypEmail = XmlNamespace.TypNamespace + Email;
        public static readonly XName TypWww = XmlNamespace.TypNamespace + Www;

        /// <summary>
        /// The field is spelled LstItemCenter, but its local name is "itemCentre".
        /// </summary>
        public static readonly XName LstItemCenter = XmlNamespace.LstNamespace + ItemCentre;
        public static readonly XName LstItemActivity = XmlNamespace.LstNamespace + ItemActivity;

        /// <summary>
        /// The response names live in Rsp, while the detail names below live in Rdc.
        /// </summary>
        public static readonly XName RspResponsePackItem = XmlNamespace.RspNamespace + ResponsePackItem;
        public static readonly XName RspResponsePack = XmlNamespace.RspNamespace + ResponsePack;

        /// <summary>
        /// RdcNote, RdcId and others reuse local names found in other namespaces; only the
        /// namespace tells them apart, e.g. RdcId versus TypId.
        /// </summary>
        public static readonly XName RdcDetail = XmlNamespace.RdcNamespace + Detail;
        public static readonly XName RdcNote = XmlNamespace.RdcNamespace + Note;
        public static readonly XName RdcErrNo = XmlNamespace.RdcNamespace + Errno;
        public static readonly XName RdcState = XmlNamespace.RdcNamespace + State;
        public static readonly XName RdcXPath = XmlNamespace.RdcNamespace + XPath;
        public static readonly XName RdcValueRequested = XmlNamespace.RdcNamespace + ValueRequested;
        public static readonly XName RdcValueProduced = XmlNamespace.RdcNamespace + ValueProduced;
        public static readonly XName RdcId = XmlNamespace.RdcNamespace + Id;
        public static readonly XName RdcProducedDetails = XmlNamespace.RdcNamespace + ProducedDetails;
    }
}
