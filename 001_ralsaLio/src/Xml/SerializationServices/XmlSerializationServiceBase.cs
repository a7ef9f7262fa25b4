/*
 * Shared base for the XML serializers. On first use it reads the active company and settings from
 * CompanyCacheProvider and keeps them for the life of the instance. GetRequestXml builds the
 * dataPack root that every request and document pack starts from.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Utils;
using System;
using System.Xml.Linq;
using ralsaLio.Utils.Attributes;
using ralsaLio.Constants;

namespace ralsaLio.Xml.SerializationServices
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class XmlSerializationServiceBase
    {
        public const string XmlVersion = "2.0";

        private Company activeCompany;
        /// <summary>
        /// Once cached, this value is not re-read, so a later change of active company in
        /// CompanyCacheProvider is not seen by this instance.
        /// </summary>
        protected Company ActiveCompany => activeCompany ?? (activeCompany = CompanyCacheProvider.ActiveCompany);

        private Settings settings;

        protected Settings Settings => settings ?? (settings = CompanyCacheProvider.Settings);

        /// <summary>
        /// The application attribute is AppInfo's name, followed by a space and EetCashRegisterId
        /// when that is set; for example, name "App" with id "5" gives "App 5".
        /// </summary>
        private string GetApplicationName
        {
            get
            {
                var applicationName = AppInfo.Instance.Name;

                if (!string.IsNullOrEmpty(Settings?.EetCashRegisterId))
                    applicationName += $" {Settings.EetCashRegisterId}";

                return applicationName;
            }
        }

        /// <summary>
        /// A non-null key wins and writes a key attribute; only without a key is the ico attribute
        /// written. The id is padded to three digits (7 becomes "007"), or left empty when null.
        /// standalone maps to "true" or "no".
        /// </summary>
        protected XDocument GetRequestXml(int? id, string identificationNumber, Guid? key, bool standalone)
        {
            return new XDocument(
                new XDeclaration("1.0", "Windows-1250", standalone ? "true" : "no"),
                new XElement(CommonXmlName.DatDataPack,
                    new XAttribute("version", XmlVersion),
                    new XAttribute("id", id.HasValue ? id.Value.ToString("D3") : string.Empty),
                    GetKeyAttribute(key) ?? GetIdentificationNumberAttribute(identificationNumber),
                    new XAttribute("application", GetApplicationName),
                    new XAttribute("note", string.Empty),
                    new XAttribute(XNamespace.Xmlns + "dat", XmlNamespace.DatNamespace),
                    new XAttribute(XNamespace.Xmlns + "ralsaLio", XmlNamespace.KasaNamespace),
                    new XAttribute(XNamespace.Xmlns + "adb", XmlNamespace.AdbNamespace),
                    new XAttribute(XNamespace.Xmlns + "typ", XmlNamespace.TypNamespace),
                    new XAttribute(XNamespace.Xmlns + "ftr", XmlNamespace.FtrNamespace)
                )
            );
        }

        private static XAttribute GetKeyAttribute(Guid? key)
        {
            if (!key.HasValue)
                return null;

            // The "D" format writes 32 hex digits in hyphen-separated groups.
            return new XAttribute("key", key.Value.ToString("D"));
        }

        private static XAttribute GetIdentificationNumberAttribute(string identificationNumber)
        {
            // A null identification number still yields an ico attribute, with empty text.
            return new XAttribute("ico", identificationNumber ?? string.Empty);
        }
    }
}
