/*
 * Holds the element names for the company, cash-box configuration and permission parts of a
 * response document. Most of these names exist in two forms: a local-name string, and an XName
 * that joins XmlNamespace.KasaNamespace with that string. The strings come first, and the static
 * readonly XName fields are built from them when the class is first used. Constants are
 * compile-time values, so moving the two groups around does not change how the fields are
 * initialized. The XName fields include the namespace, so they match only elements in that
 * namespace. The public strings give the local name alone, with no namespace attached.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class CompanyXmlName
    {
        /// <summary>
        /// Public strings like this one give the local name without any namespace. Private strings
        /// can only be reached inside this class, where they feed the XName fields further down.
        /// </summary>
        public const string RalsaLioResponse = "ralsaLioResponse";
        private const string Configuration = "configuration";
        private const string PohodaPackNum = "pohodaPackNum";
        private const string RalsaLioPackNum = "ralsaLioPackNum";

        public const string CompanyInfo = "companyInfo";
        /// <summary>
        /// KasaCashBoxInfo repeats the value "kasaInfo" as a literal instead of using this
        /// constant, so a change made here does not reach that XName; the two must be kept in step
        /// by hand.
        /// </summary>
        public const string CashBoxInfo = "kasaInfo";
        private const string PohodaRestriction = "pohodaRestriction";
        /// <summary>
        /// EetXmlName uses the same local name, "establishment", but KasaEst places it in the Kasa
        /// namespace, so the two XNames are unequal and each matches only its own element.
        /// </summary>
        private const string Est = "establishment";
        public const string TaxId = "ic";
        private const string UnitType = "unitType";
        private const string StateType = "stateType";
        public const string IsVatPayer = "isVatPayer";
        public const string Register = "register";
        /// <summary>
        /// The member name does not give the XML local name; lookups compare the value "mobilPhone"
        /// character by character, so the string is what must match.
        /// </summary>
        public const string MobilePhone = "mobilPhone";
        public const string Phone = "phone";
        private const string Fax = "fax";
        private const string Email = "email";
        public const string Web = "www";
        public const string Company = "company";
        private const string Centre = "centre";
        public const string DefaultStore = "defaultStore";
        public const string DefaultSellingPrice = "defaultSellingPrice";
        public const string DefaultPaymentType = "defaultPaymentType";
        public const string Footer = "footer";
        /// <summary>
        /// Number has no XName counterpart in this class, so it is available only as a local name
        /// with no namespace.
        /// </summary>
        public const string Number = "number";
        private const string Id = "id";
        private const string Name = "name";
        private const string Description = "description";
        private const string DeviceGuid = "deviceGuid";
        private const string Zip = "zip";
        private const string City = "city";
        private const string Street = "street";

        /// <summary>
        /// These six public strings have no XName counterpart in this class, so they carry no
        /// namespace.
        /// </summary>
        public const string SingleEntry = "singleEntry";
        public const string DoubleEntry = "doubleEntry";
        public const string DoubleEntryNonProfit = "doubleEntryNonProfit";
        public const string DoubleEntryAllowance = "doubleEntryAllowance";
        public const string NaturalPerson = "naturalPerson";
        public const string LegalPerson = "legalPerson";

        private const string VatPayer = "vatPayer";
        private const string ChangeOfModeInCalendarYear = "changeOfModeInCalendarYear";
        private const string NonVatPayerWholePeriod = "nonVatPayerWholePeriod";
        private const string ModeCalendar = "modeCalendar";
        private const string LockPin = "lockPin";
        private const string Administration = "administration";
        private const string AdministrationPass = "administrationPass";
        private const string CreateCustomer = "createCustomer";
        private const string ChangePrize = "changePrize";
        private const string TextItems = "textItems";
        private const string DepositsWithdrawals = "depositsWithdrawals";
        private const string DelayedDocument = "delayedDocument";
        /// <summary>
        /// Unlike its neighbours, this local name starts with a capital letter; XML names are
        /// case-sensitive, so "agendaHistory" would not match it.
        /// </summary>
        private const string AgendaHistory = "AgendaHistory";
        private const string ChangeEet = "changeEet";
        private const string DeleteRecords = "deleteRecords";
        private const string DeleteItem = "deleteItem";
        private const string ExportXml = "exportXml";
        private const string CreateBackup = "createBackup";
        private const string RestoreBackup = "restoreBackup";
        private const string CreateCashRegisterDoc = "createCashRegisterDoc";
        private const string AccountDayByDay = "accountDayByDay";
        private const string CanDoDiffExport = "canDoDiffExport";
        private const string CanCreateIssueSlip = "createSKPV";

        /// <summary>
        /// Each field joins XmlNamespace.KasaNamespace with a local name. LINQ to XML atomizes
        /// names, so the same namespace and local name always give equal XNames. Storing them in
        /// static readonly fields means the join happens once, not at every lookup.
        /// </summary>
        public static readonly XName KasaRalsaLioResponse = XmlNamespace.KasaNamespace + RalsaLioResponse;
        public static readonly XName KasaConfiguration = XmlNamespace.KasaNamespace + Configuration;
        public static readonly XName KasaPohodaPackNum = XmlNamespace.KasaNamespace + PohodaPackNum;
        public static readonly XName KasaRalsaLioPackNum = XmlNamespace.KasaNamespace + RalsaLioPackNum;

        public static readonly XName KasaCompanyInfo = XmlNamespace.KasaNamespace + CompanyInfo;
        public static readonly XName KasaEst = XmlNamespace.KasaNamespace + Est;
        /// <summary>
        /// This XName is built from a literal; no string constant in this class holds "address".
        /// </summary>
        public static readonly XName KasaAddress = XmlNamespace.KasaNamespace + "address";
        public static readonly XName KasaUnitType = XmlNamespace.KasaNamespace + UnitType;
        public static readonly XName KasaStateType = XmlNamespace.KasaNamespace + StateType;
        public static readonly XName KasaRegister = XmlNamespace.KasaNamespace + Register;
        public static readonly XName KasaCashBoxInfo = XmlNamespace.KasaNamespace + "kasaInfo";
        public static readonly XName KasaPohodaRestriction = XmlNamespace.KasaNamespace + "pohodaRestriction";
        public static readonly XName KasaId = XmlNamespace.KasaNamespace + Id;
        public static readonly XName KasaName = XmlNamespace.KasaNamespace + Name;
        public static readonly XName KasaDescription = XmlNamespace.KasaNamespace + Description;
        public static readonly XName KasaDeviceGuid = XmlNamespace.KasaNamespace + DeviceGuid;
        public static readonly XName KasaCompany = XmlNamespace.KasaNamespace + Company;
        public static readonly XName KasaCity = XmlNamespace.KasaNamespace + City;
        public static readonly XName KasaZip = XmlNamespace.KasaNamespace + Zip;
        public static readonly XName KasaStreet = XmlNamespace.KasaNamespace + Street;
        public static readonly XName KasaPhone = XmlNamespace.KasaNamespace + Phone;
        public static readonly XName KasaMobilePhone = XmlNamespace.KasaNamespace + MobilePhone;
        public static readonly XName KasaFax = XmlNamespace.KasaNamespace + Fax;
        public static readonly XName KasaEmail = XmlNamespace.KasaNamespace + Email;
        /// <summary>
        /// The local name "text" is shared with PaymentMethodXmlName.PayText and
        /// SaleVoucherXmlName.ProText. Because the namespace differs, this field matches only the
        /// Kasa-namespace element.
        /// </summary>
        public static readonly XName KasaText = XmlNamespace.KasaNamespace + "text";
        public static readonly XName KasaFooter = XmlNamespace.KasaNamespace + Footer;
        /// <summary>
        /// The local name here is "payVat", not the value of the IsVatPayer constant; IsVatPayer
        /// has no XName of its own in this class.
        /// </summary>
        public static readonly XName KasaIsVatInc = XmlNamespace.KasaNamespace + "payVat";
        public static readonly XName KasaCentre = XmlNamespace.KasaNamespace + Centre;
        public static readonly XName KasaDefaultStore = XmlNamespace.KasaNamespace + DefaultStore;
        public static readonly XName KasaDefaultSellingPrice = XmlNamespace.KasaNamespace + DefaultSellingPrice;
        public static readonly XName KasaDefaultPaymentType = XmlNamespace.KasaNamespace + DefaultPaymentType;
        /// <summary>
        /// These three VAT names and the names that follow all come from private constants, so
        /// other code can reach them only through these XName fields.
        /// </summary>
        public static readonly XName KasaVatPayer = XmlNamespace.KasaNamespace + VatPayer;
        public static readonly XName KasaChangeOfModeInCalendarYear = XmlNamespace.KasaNamespace + ChangeOfModeInCalendarYear;
        public static readonly XName KasaNonVatPayerWholePeriod = XmlNamespace.KasaNamespace + NonVatPayerWholePeriod;
        public static readonly XName KasaModeCalendar = XmlNamespace.KasaNamespace + ModeCalendar;
        /// <summary>
        /// From here to the end of the class, every field is built from a private constant whose
        /// local name is written in lower camel case. The exception is KasaAgendaHistory, which
        /// keeps the capital letter of its constant.
        /// </summary>
        public static readonly XName KasaLockPin = XmlNamespace.KasaNamespace + LockPin;
        public static readonly XName KasaAdministration = XmlNamespace.KasaNamespace + Administration;
        public static readonly XName KasaAdministrationPass = XmlNamespace.KasaNamespace + AdministrationPass;
        public static readonly XName KasaCreateCustomer = XmlNamespace.KasaNamespace + CreateCustomer;
        public static readonly XName KasaChangePrize = XmlNamespace.KasaNamespace + ChangePrize;
        public static readonly XName KasaTextItems = XmlNamespace.KasaNamespace + TextItems;
        public static readonly XName KasaDepositsWithdrawals = XmlNamespace.KasaNamespace + DepositsWithdrawals;
        public static readonly XName KasaDelayedDocument = XmlNamespace.KasaNamespace + DelayedDocument;
        public static readonly XName KasaAgendaHistory = XmlNamespace.KasaNamespace + AgendaHistory;
        public static readonly XName KasaChangeEet = XmlNamespace.KasaNamespace + ChangeEet;
        public static readonly XName KasaDeleteRecords = XmlNamespace.KasaNamespace + DeleteRecords;
        public static readonly XName KasaDeleteItem = XmlNamespace.KasaNamespace + DeleteItem;
        public static readonly XName KasaExportXml = XmlNamespace.KasaNamespace + ExportXml;
        public static readonly XName KasaCreateBackup = XmlNamespace.KasaNamespace + CreateBackup;
        public static readonly XName KasaRestoreBackup = XmlNamespace.KasaNamespace + RestoreBackup;
        public static readonly XName KasaCreateCashRegisterDoc = XmlNamespace.KasaNamespace + CreateCashRegisterDoc;
        public static readonly XName KasaAccountDayByDay = XmlNamespace.KasaNamespace + AccountDayByDay;
        public static readonly XName KasaCanDoDiffExport = XmlNamespace.KasaNamespace + CanDoDiffExport;
        /// <summary>
        /// The local name here is "createSKPV", taken from CanCreateIssueSlip; it cannot be derived
        /// from the field's name.
        /// </summary>
        public static readonly XName KasaCanCreateIssueSlip = XmlNamespace.KasaNamespace + CanCreateIssueSlip;
    }
}
