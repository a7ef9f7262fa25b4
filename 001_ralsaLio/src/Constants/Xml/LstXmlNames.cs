/*
 * Provides one XName, registrationNumber in XmlNamespace.LstNamespace, built once when this
 * internal class is first used.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Constants.Xml
{
    internal class LstXmlNames
    {
        private const string RegistrationNumber = "registrationNumber";

        public static readonly XName LstRegistrationNumber = XmlNamespace.LstNamespace + RegistrationNumber;
    }
}
