/*
 * Builds an XML request that adds business partners to an address book, with one data-pack item
 * per partner. GetBusinessPartnerXml starts from the base class's request document for the given
 * package and the active company. It loads the cost-centre and operation id lists once, then
 * appends an item for each partner to the document root. Each item holds an add action, an
 * optional filter chosen from the partner's identifiers, the address and contact fields, key and
 * note texts built from the active company's cash box name, and optional centre, activity and
 * contract references.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;
using Velsara.Common.Extensions;

namespace ralsaLio.Xml.SerializationServices
{
    public class BusinessPartnerXmlSerializationService : XmlSerializationServiceBase, IBusinessPartnerXmlSerializationService
    {
        /// <summary>
        /// The id lists are read once per call and shared by every partner's item. An empty partner
        /// sequence returns the bare request document. If the document has no root, the items are
        /// dropped and the document comes back unchanged.
        /// </summary>
        public XDocument GetBusinessPartnerXml(IEnumerable<BusinessPartner> businessPartners, int? packageNumber)
        {
            var requestDocument = GetRequestXml(packageNumber, ActiveCompany.IdentificationNumber, ActiveCompany.Key, false);

            // Each holder pairs a local Id with a PhId; the item builder uses these to turn a
            // partner's CenterId and OperationId into PhIds.
            var costCentreList = ContainerProvider.Resolve<CostCenterRepository>().GetCostCenterIdsAndPhIds().ToList();
            var activityList = ContainerProvider.Resolve<OperationRepository>().GetOperationIdsAndPhIds().ToList();

            foreach (var businessPartner in businessPartners)
            {
                requestDocument.Root?.Add(CreateBusinessPartnerDataPackItem(businessPartner, costCentreList, activityList));
            }

            return requestDocument;
        }

        /// <summary>
        /// LINQ to XML skips null content, so any helper or ToXElement call that returns null
        /// leaves no element behind. The item's id attribute is the partner's Id.
        /// </summary>
        private XElement CreateBusinessPartnerDataPackItem(BusinessPartner businessPartner, List<IdPhIdHolder> centreList, List<IdPhIdHolder> activityList)
        {
            // Null when none of the four candidate fields yields an element; the add action is
            // then written with no filter child.
            var selectionFilter = GetBusinessPartnerFilterElement(businessPartner);

            return new XElement(CommonXmlName.DatDataPackItem,
                new XAttribute("version", XmlVersion),
                new XAttribute("id", businessPartner.Id),
                    new XElement(AddressBookXmlName.AdbAddressBook,
                        new XAttribute("version", XmlVersion),
                        new XElement(AddressBookXmlName.AdbActionType,
                            new XElement(AddressBookXmlName.AdbAdd,
                                selectionFilter != null ? new XElement(FilterXmlName.FtrFilter, selectionFilter) : null)),
                        new XElement(AddressBookXmlName.AdbAddressBookHeader,
                            new XElement(AddressBookXmlName.AdbIdentity,
                               new XElement(CommonXmlName.TypAddress,
                                        businessPartner.CompanyName.ToXElement(CommonXmlName.TypCompany),
                                        businessPartner.Division.ToXElement(CommonXmlName.TypDivision),
                                        businessPartner.Name.ToXElement(CommonXmlName.TypName),
                                        !businessPartner.Country.IsNullOrWhiteSpace() ? new XElement(CommonXmlName.TypCountry, new XElement(CommonXmlName.TypIds, businessPartner.Country)) : null,
                                        businessPartner.City.ToXElement(CommonXmlName.TypCity),
                                        businessPartner.Street.ToXElement(CommonXmlName.TypStreet),
                                        businessPartner.Zip.ToXElement(CommonXmlName.TypZip),
                                        businessPartner.IdentificationNumber.ToXElement(CommonXmlName.TypIdentificationNumber),
                                        businessPartner.TaxIdentificationNumber.ToXElement(CommonXmlName.TypTaxIdentificationNumber))),
                            businessPartner.Phone.ToXElement(AddressBookXmlName.AdbPhone),
                            businessPartner.MobilePhone.ToXElement(AddressBookXmlName.AdbMobile),
                            businessPartner.Fax.ToXElement(AddressBookXmlName.AdbFax),
                            businessPartner.Email.ToXElement(AddressBookXmlName.AdbEmail),
                            businessPartner.Web.ToXElement(AddressBookXmlName.AdbWeb),
                            businessPartner.Groups.ToXElement(AddressBookXmlName.AdbAdGroup),
                            businessPartner.SellingPriceType.ToXElement(AddressBookXmlName.AdbPriceIds),
                            businessPartner.Message.ToXElement(AddressBookXmlName.AdbMessage),
                            new XElement(AddressBookXmlName.AdbAdKey, string.Format(Strings.AdKeyRalsaLio, ActiveCompany.CashBoxName)),
                            new XElement(AddressBookXmlName.AdbInternalNote, string.Format(Strings.InternalNoteRalsaLio, ActiveCompany.CashBoxName)),
                            GetCentrePhId(businessPartner, centreList),
                            GetActivityPhId(businessPartner, activityList),
                            GetContract(businessPartner))));
        }

        /// <summary>
        /// Takes the first non-null element in the order identification number, tax identification
        /// number, company name, name. Example: a partner with no identification number but a tax
        /// number gets a Dic filter, and the company name is not considered.
        /// </summary>
        private static XElement GetBusinessPartnerFilterElement(BusinessPartner businessPartner)
        {
            return
                 businessPartner.IdentificationNumber.ToXElement(FilterXmlName.FtrIco)
                ?? businessPartner.TaxIdentificationNumber.ToXElement(FilterXmlName.FtrDic)
                ?? businessPartner.CompanyName.ToXElement(FilterXmlName.FtrCompany)
                ?? businessPartner.Name.ToXElement(FilterXmlName.FtrName);
        }

        /// <summary>
        /// The contract reference is written only for a non-blank contract, wrapped in an Ids
        /// element.
        /// </summary>
        private static XElement GetContract(BusinessPartner businessPartner)
        {
            return businessPartner.Contract.IsNullOrWhiteSpace() ? null : new XElement(AddressBookXmlName.AdbContract, new XElement(CommonXmlName.TypIds, businessPartner.Contract));
        }

        /// <summary>
        /// Returns null when there are no operations or the partner has no OperationId. If the
        /// OperationId is not in the list, Find returns null, so the Ids element is written with no
        /// value.
        /// </summary>
        private static XElement GetActivityPhId(BusinessPartner businessPartner, List<IdPhIdHolder> activityList)
        {
            return activityList.Count == 0 || businessPartner.OperationId == null 
                ? null 
                : new XElement(AddressBookXmlName.AdbActivity, new XElement(CommonXmlName.TypIds, activityList.Find(x => x.Id == businessPartner.OperationId)?.PhId));
        }

        /// <summary>
        /// Same rule as the activity lookup, but for CenterId and the cost-centre list: no element
        /// when either is missing, and an empty Ids element when the id is not found.
        /// </summary>
        private static XElement GetCentrePhId(BusinessPartner businessPartner, List<IdPhIdHolder> centreList)
        {
            return centreList.Count == 0 || businessPartner.CenterId == null 
                ? null 
                : new XElement(AddressBookXmlName.AdbCentre, new XElement(CommonXmlName.TypIds, centreList.Find(x => x.Id == businessPartner.CenterId)?.PhId));
        }
    }
}
