/*
 * Lists the element names for a licence-information request and its response as bare strings with
 * no namespace attached. Code that builds or reads elements with these names has to add a
 * namespace itself if the XML uses one. Most of the values begin with a capital letter, unlike the
 * lower-case names in the other constant classes. XML names are case-sensitive, so each value must
 * be used exactly as written.
 */
namespace ralsaLio.Constants.Xml
{
    public class LicenceInfoCheckXmlName
    {
        public const string AlredorLicenceInfo = "AlredorLicenceInfo";
        public const string GetLicenceInfoRequest = "GetLicenceInfoRequest";
        /// <summary>
        /// Unlike the rest of this class, this value starts with a lower-case letter, and it must
        /// be used as written.
        /// </summary>
        public const string RalsaLioClientVersion = "ralsaLioClientVersion";
        public const string Status = "Status";
        public const string StatusDescription = "StatusDescription";
        public const string LicenceValidToDate = "LicenceValidToDate";
        public const string CustomerInfo = "CustomerInfo";
        public const string CustomerId = "CustomerId";

        #region Next customer info

        /// <summary>
        /// This value is "ICO" in capitals, while FilterXmlName uses "ico"; the two are different
        /// XML names.
        /// </summary>
        public const string IdentificationNumber = "ICO";
        public const string TaxIdentificationNumber = "TaxIdentificationNumber";

        #endregion Next customer info

        public const string ClientIdentity = "ClientIdentity";
        public const string Client = "Client";
        public const string ClientVersion = "ClientVersion";
        public const string ClientBuild = "ClientBuild";
        public const string ClientCrashIdentifier = "ClientCrashIdentifier";
        public const string DeviceInfo = "DeviceInfo";
        public const string DeviceOsRelease = "DeviceOsRelease";
        public const string DeviceManufacturer = "DeviceManufacturer";
        public const string DeviceModel = "DeviceModel";
        public const string DeviceUniqueIdentifier = "DeviceUniqueIdentifier";
        public const string InternalStorageSize = "InternalStorageSize";
        public const string InternalStorageAvailableSize = "InternalStorageAvailableSize";
        public const string ExternalStorageState = "ExternalStorageState";
        public const string ExternalStorageSize = "ExternalStorageSize";
        public const string ExternalStorageAvailableSize = "ExternalStorageAvailableSize";
        public const string DatabaseInfo = "DatabaseInfo";
        public const string DatabaseLocation = "DatabaseLocation";
        public const string DatabaseVersion = "DatabaseVersion";
        public const string DatabaseSize = "DatabaseSize";
        public const string CashboxInfo = "CashboxInfo";
        public const string CashboxId = "CashboxId";
        public const string SynchronizationType = "SynchronizationType";
        public const string IsTestCompany = "IsTestCompany";
        public const string Signature = "Signature";
    }
}
