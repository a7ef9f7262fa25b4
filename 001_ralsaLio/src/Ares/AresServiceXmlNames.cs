/*
 * Defines the XML namespaces and qualified element names that AresService uses to read the ARES
 * basic reply. The answer element is in the answer namespace and the other data elements are in
 * the data-types namespace. The fault code and fault string names have no namespace, matching how
 * AresService looks them up on the root.
 */
using System.Xml.Linq;

namespace ralsaLio.Ares
{
    public static class AresServiceXmlNames
    {
        /// <summary>
        /// Both namespace strings must match the reply character for character, or every Element
        /// lookup returns null and the lookup yields no data.
        /// </summary>
        public static readonly XNamespace AreNamespaceName = "http://wwwinfo.mfcr.cz/ares/xml_doc/schemas/ares/ares_answer_basic/v_1.0.3";
        public static readonly XNamespace DataNamespaceName = "http://wwwinfo.mfcr.cz/ares/xml_doc/schemas/ares/ares_datatypes/v_1.0.3";

        public static readonly XName AresResponseElementName = AreNamespaceName + "Odpoved";
        public static readonly XName AresSearchResultElementName = DataNamespaceName + "VH";
        public static readonly XName AresSearchResultCodeElementName = DataNamespaceName + "K";
        public static readonly XName AresBasicElementName = DataNamespaceName + "VBAS";
        public static readonly XName AresTaxIdElementName = DataNamespaceName + "ICO";
        /// <summary>
        /// AresService reads this element into AresData.VatId.
        /// </summary>
        public static readonly XName AresVadIdElementName = DataNamespaceName + "DIC";
        public static readonly XName AresBusinessNameElementName = DataNamespaceName + "OF";
        public static readonly XName AresAddressElementName = DataNamespaceName + "AA";
        public static readonly XName AresStreetElementName = DataNamespaceName + "NU";
        public static readonly XName AresCityPartElementName = DataNamespaceName + "NCO";
        public static readonly XName AresCityElementName = DataNamespaceName + "N";
        public static readonly XName AresHouseNumberElementName = DataNamespaceName + "CD";
        public static readonly XName AresOrientationalNumberElementName = DataNamespaceName + "CO";
        public static readonly XName AresZipElementName = DataNamespaceName + "PSC";
        public static readonly XName AresCountryCodeElementName = DataNamespaceName + "KS";
        /// <summary>
        /// These names are unqualified, so a fault element that carried a namespace would not match
        /// them.
        /// </summary>
        public static readonly XName AresFaultCodeElementName = "faultcode";
        public static readonly XName AresFaultStringElementName = "faultstring";
        public static readonly XName AresErrorElementName = DataNamespaceName + "E";
        public static readonly XName AresErrorCodeElementName = DataNamespaceName + "EK";
        public static readonly XName AresErrorTextElementName = DataNamespaceName + "ET";
    }
}
