/*
 * Applies address-book replies to exported partners by selecting the address-book response element
 * and copying the id returned in it onto the partner's PhId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Xml
{
    public class AddressBookResponseManagerHelper : ResponseManagerHelperBase<BusinessPartner, BusinessPartnerRepository> 
    {
        protected override XElement GetEntityElement(XElement entityResponse)
        {
            return entityResponse.Element(AddressBookXmlName.AdbAddressBookResponse);
        }

        protected override BusinessPartner ProcessResponseDetailsToEntity(BusinessPartner entity, SyncStatusEnum status,
            IEnumerable<XElement> responseDetails, SynchronizationResultDetail synchronizationResultItem)
        {
            // Only the first detail is used. With no detail, or with an RdcId that is missing,
            // non-numeric or not positive, PhId stays as it was. For example, "57" sets PhId to
            // 57, while "0" or "abc" leave it unchanged.
            var responseDetailsElement = responseDetails.FirstOrDefault();
            if (responseDetailsElement is null)
            {
                return entity;
            }
            var phIdElement = responseDetailsElement.Element(CommonXmlName.RdcId);

            if (phIdElement != null && int.TryParse(phIdElement.Value, out var phId) && phId > 0)
            {
                entity.PhId = phId;
            }
            return entity;
        }

        protected override XName GetResponseXNameAttributteOfInterest() => CommonXmlName.RdcProducedDetails;

    }
}
