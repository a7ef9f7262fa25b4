/*
 * XName values for the import and export elements of the Kasa namespace. Field names carry a
 * RalsaLio prefix while most local names do not, so RalsaLioImport, for example, is the element
 * "import" in that namespace.
 */
namespace ralsaLio.Constants.Xml
{
    using System.Xml.Linq;

    public class CashBoxXmlName
    {
        /// <summary>
        /// Application and Note are public bare strings; this class builds no XName from them.
        /// </summary>
        public const string Application = "application";
        public const string Note = "note";
        private const string Import = "import";
        /// <summary>
        /// The element's local name is "ralsaLioPackNum", not "packNum".
        /// </summary>
        private const string PackNum = "ralsaLioPackNum";
        private const string Name = "name";
        private const string DeviceGuid = "deviceGuid";
        private const string OverwriteDeviceGuid = "overwriteDeviceGuid";
        /// <summary>
        /// Like PackNum, this local name carries the "ralsaLio" prefix itself: "ralsaLioRequest".
        /// </summary>
        private const string Request = "ralsaLioRequest";
        private const string MyLastId = "myLastId";
        /// <summary>
        /// Starts with a capital letter, unlike the names around it; XML names are case-sensitive,
        /// so it must stay as written.
        /// </summary>
        private const string DiffExport = "DiffExport";
        private const string Export = "export";
        private const string ImportResponse = "importResponse";
        private const string Suffix = "suffix";

        public static readonly XName RalsaLioImport = XmlNamespace.KasaNamespace + Import;
        public static readonly XName RalsaLioPackNum = XmlNamespace.KasaNamespace + PackNum;
        public static readonly XName RalsaLioName = XmlNamespace.KasaNamespace + Name;
        public static readonly XName RalsaLioDeviceGuid = XmlNamespace.KasaNamespace + DeviceGuid;
        public static readonly XName RalsaLioOverwriteDeviceGuid = XmlNamespace.KasaNamespace + OverwriteDeviceGuid;
        public static readonly XName RalsaLioRequest = XmlNamespace.KasaNamespace + Request;
        /// <summary>
        /// Reuses CommonXmlName.Agenda rather than a local constant.
        /// </summary>
        public static readonly XName RalsaLioAgenda = XmlNamespace.KasaNamespace + CommonXmlName.Agenda;
        public static readonly XName RalsaLioMyLastId = XmlNamespace.KasaNamespace + MyLastId;
        public static readonly XName RalsaLioDiffExport = XmlNamespace.KasaNamespace + DiffExport;
        public static readonly XName RalsaLioExport = XmlNamespace.KasaNamespace + Export;
        public static readonly XName RalsaLioImportResponse = XmlNamespace.KasaNamespace + ImportResponse;
        public static readonly XName RalsaLioSuffix = XmlNamespace.KasaNamespace + Suffix;
    }
}
