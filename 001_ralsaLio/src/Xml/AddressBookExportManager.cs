/*
 * Exports business partners to the address-book agenda. All given partners are serialized into one
 * XDocument stamped with the next synchronization number, and AddressBookResponseManagerHelper
 * reads the replies, copying returned ids back onto the partners.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Xml.SerializationServices;

namespace ralsaLio.Xml
{
    public class AddressBookExportManager : ExportManagerBase<BusinessPartner, BusinessPartnerRepository,
        AddressBookResponseManagerHelper>
    {
        protected override string ProgressMessage => Resources.Strings.SynchronizationOfAddressBook;

        protected override AgendaType AgendaType => AgendaType.AddressBook;

        protected override List<XDocument> GetEntityXml(List<BusinessPartner> entityList)
        {
            return new List<XDocument>
            {
                ContainerProvider.Resolve<IBusinessPartnerXmlSerializationService>().GetBusinessPartnerXml(entityList, SynchronizationInfo.NextSynchronizationNumber)
            };
        }
    }
}
