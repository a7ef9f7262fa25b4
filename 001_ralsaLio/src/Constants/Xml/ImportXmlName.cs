/*
 * Maps agenda identifiers to XML file names and embedded resource names. The public constants are
 * plain strings with no namespace. GetXmlFileName turns an agenda name into a file name, and
 * GetResourceName adds the resource prefix to such a file name.
 */
namespace ralsaLio.Constants.Xml
{
    public class ImportXmlName
    {
        public const string CashBoxAgendaName = "Kasa";
        public const string AddressBookAgendaName = "AD";
        public const string StockItemAgendaName = "SKz";
        public const string RegistrationNumberAgendaName = "SKzVC";
        public const string WarehouseDivisionAgendaName = "SkSt";
        public const string WarehouseCategoryAgendaName = "SkKat";
        public const string NumericalSeriesAgendaName = "CRady";
        public const string OperationAgendaName = "CIN";
        public const string SellingPriceAgendaName = "SkCeny";
        public const string PaymentMethodAgendaName = "FormUh";
        public const string BankAccountAgendaName = "Ucet";
        public const string PaymentMethodAccountingAgendaName = "PHzauc";
        public const string DocumentsResponseDirName = "PH";
        public const string IssueSlipsResponseDirName = "SKPV";

        private const string XmlExt = ".xml";
        private const string ResourceLocation = "ralsaLio.Resources.Xml.";

        /// <summary>
        /// With isPagedXml true, the agenda name comes back unchanged; otherwise ".xml" is
        /// appended. So ("Kasa", false) gives "Kasa.xml", and ("Kasa", true) gives "Kasa". A null
        /// agendaName counts as empty in string concatenation, giving ".xml" or an empty string.
        /// </summary>
        public static string GetXmlFileName(string agendaName, bool isPagedXml)
        {
            return agendaName + (isPagedXml ? string.Empty : XmlExt);
        }

        /// <summary>
        /// Adds the embedded resource prefix, so "Kasa.xml" becomes "ralsaLio.Resources.Xml.Kasa.xml".
        /// The prefix must match the assembly's resource path, or the resource lookup fails.
        /// </summary>
        public static string GetResourceName(string xmlFileName)
        {
            // A null xmlFileName counts as empty in the concatenation, so the result is just the
            // prefix. A paged name without an extension gives a resource name that has no ".xml"
            // at the end.
            return ResourceLocation + xmlFileName;
        }
    }
}
