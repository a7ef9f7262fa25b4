/*
 * Builds request XML from synchronization info, maps a string to an accountancy type, builds an
 * XML for a package number with a device-guid overwrite flag defaulting to true, and loads a
 * template resource.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices
{
    public interface IMKasaXmlSerializationService
    {
        XDocument GetRequestXml(SynchronizationInfo synchronizationInfo);

        AccountancyType GetAccountancyType(string accountancyType);

        XDocument GetXmlKasa(int packNum, bool overwriteDevGuid = true);

        XDocument LoadXmlTemplateFromResource(string resource);
    }
}
