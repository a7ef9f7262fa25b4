/*
 * Produces the cash-box XML. It builds a standalone request root from synchronization info and
 * loads XML templates from embedded resources. It also maps accountancy-type text to the enum and
 * builds the import pack that carries the pack number, cash box name and device id. The request
 * roots come from the shared base's GetRequestXml.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Services.DeviceId;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices
{
    public class MKasaXmlSerializationService : XmlSerializationServiceBase, IMKasaXmlSerializationService
    {
        public XDocument GetRequestXml(SynchronizationInfo synchronizationInfo)
        {
            // Unlike GetXmlKasa, this uses the identification number and key from
            // synchronizationInfo rather than the active company, and marks the declaration
            // standalone.
            return GetRequestXml(synchronizationInfo.NextSynchronizationNumber, synchronizationInfo.IdentificationNumber, synchronizationInfo.Key, true);
        }

        public XDocument LoadXmlTemplateFromResource(string resource)
        {
            XDocument doc;

            // The resource is read from the assembly that holds RootPage, decoded as code page
            // 1250 to match the Windows-1250 declaration the requests use. An unknown resource
            // name gives a null stream, which StreamReader rejects with an exception.
            using (StreamReader sr = new StreamReader(typeof(ralsaLio.Views.RootPage).GetTypeInfo().Assembly.GetManifestResourceStream(resource), Encoding.GetEncoding(1250)))
            {
                doc = XDocument.Load(sr);
            }

            return doc;
        }

        /// <summary>
        /// Any unrecognized text, null included, falls back to DoubleEntry, the same result as
        /// "doubleEntry".
        /// </summary>
        public AccountancyType GetAccountancyType(string accountancyType)
        {
            switch (accountancyType)
            {
                case "singleEntry":
                    return AccountancyType.SingleEntry;
                case "doubleEntry":
                    return AccountancyType.DoubleEntry;
                case "doubleEntryAllowance":
                    return AccountancyType.DoubleEntryAllowance;
                case "doubleEntryNonProfit":
                    return AccountancyType.DoubleEntryNonProfit;
                default:
                    return AccountancyType.DoubleEntry;
            }
        }

        /// <summary>
        /// packNum is used twice: as the root id, padded to three digits (7 becomes "007"), and as
        /// the packNum element's value. The device id is written in uppercase, and the single pack
        /// item always has id "01".
        /// </summary>
        public XDocument GetXmlKasa(int packNum, bool overwriteDevGuid = true)
        {
            var xDocument = GetRequestXml(packNum, ActiveCompany.IdentificationNumber, ActiveCompany.Key, false);

            var ralsaLioElement = new XElement(CashBoxXmlName.RalsaLioImport,
                new XElement(CashBoxXmlName.RalsaLioPackNum, packNum),
                new XElement(CashBoxXmlName.RalsaLioName, ActiveCompany.CashBoxName),
                new XElement(CashBoxXmlName.RalsaLioDeviceGuid,
                    ContainerProvider.Resolve<IPhDeviceIdService>().GetPhDeviceId().ToString()
                        .ToUpper()),
                new XElement(CashBoxXmlName.RalsaLioOverwriteDeviceGuid, overwriteDevGuid));

            var ralsaLioRequest =
                new XElement(CashBoxXmlName.RalsaLioRequest, new XAttribute("version", XmlVersion), ralsaLioElement);

            var documentElement =
                new XElement(CommonXmlName.DatDataPackItem, new XAttribute("id", "01"), new XAttribute("version", XmlVersion), ralsaLioRequest);

            xDocument.Root?.Add(documentElement);

            return xDocument;
        }
    }
}
