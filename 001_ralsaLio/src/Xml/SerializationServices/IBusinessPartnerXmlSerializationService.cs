/*
 * Builds one XDocument from business partners, with an optional package number.
 */
using ralsaLio.Models;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices
{
    public interface IBusinessPartnerXmlSerializationService
    {
        XDocument GetBusinessPartnerXml(IEnumerable<BusinessPartner> businessPartners, int? packageNumber);
    }
}
