/*
 * Reads address-book XML into business partners and also processes replies to exported partners.
 * During an import, BeforeProcessImport stores the progress sink, creates the counter and builds a
 * PhId index. Each parsed entity then goes through SaveEntity, which upserts it and bumps the
 * counter. AfterImportEntities reports the final message and drops the index.
 * ProcessImportResponse is a separate path that loads reply files and passes them to
 * AddressBookResponseManagerHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;

namespace ralsaLio.Xml
{
    public class AddressBookImportManager : ImportManagerBase<BusinessPartner>
    {
        public AddressBookImportManager() :
            base(ContainerProvider.Resolve<BusinessPartnerRepository>())
        {
            // The repository is resolved as BusinessPartnerRepository, so this cast yields the
            // instance the base holds. It is kept typed here to reach CreateIndexOnPhId,
            // DropIndexOnPhId and GetBusinessPartnersToSynchronize.
            BusinessPartnerRepository = Repository as BusinessPartnerRepository;
        }

        public AddressBookImportManager(BusinessPartnerRepository businessPartnerRepository) : base(businessPartnerRepository)
        {
            BusinessPartnerRepository = businessPartnerRepository;
        }

        protected override AgendaType AgendaType => AgendaType.AddressBook;

        protected override XName ResponsePackSubRootElementName => AddressBookXmlName.LAdbAddressBook;

        protected override string PhExportAgendaName => "AD";

        protected override bool IsPagedXml => true;

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfAddressBook;

        /// <summary>
        /// Progress and Counter stay null until BeforeProcessImport runs, so SaveEntity and
        /// AfterImportEntities depend on it having been called first.
        /// </summary>
        private IProgress<string> Progress { get; set; }

        private SynchronizationCounter Counter { get; set; }

        private BusinessPartnerRepository BusinessPartnerRepository { get; }

        protected override async Task<BusinessPartner> SaveEntity(ImportEntity<BusinessPartner> importedEntity)
        {
            // Upserts through the base repository and counts each save; the synchronous result is
            // wrapped with Task.FromResult to fit the async override.
            var savedEntity = Repository.InsertOrUpdate(importedEntity);
            Counter.SavedEntitiesCount++;
            return await Task.FromResult(savedEntity);
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<BusinessPartner> importedEntity)
        {
            var entity = importedEntity.Entity;        
            var elementHeader = element.Element(AddressBookXmlName.AdbAddressBookHeader);
            if (elementHeader == null)
            {
                throw new System.Exception("Error when parsing XmlAddressBook, addressbookHeader element not found.");
            }
            // Each parse assigns a fresh Guid; the explicit int cast throws if the id element is
            // missing or not numeric.
            entity.Id = System.Guid.NewGuid();          
            entity.PhId = (int)elementHeader.Element(AddressBookXmlName.AdbId);

            // Only the first address descendant of the header is read; without one, the whole
            // entry is rejected.
            var addressElement = elementHeader.Descendants(CommonXmlName.TypAddressElement).FirstOrDefault();
            if (addressElement == null)
            {
                throw new System.Exception("Error when parsing XmlAddressBook, address element not found.");
            }

            var countryElement = addressElement.Descendants(CommonXmlName.TypCountry).FirstOrDefault();
            // String casts give null for absent elements, so missing address fields become null
            // rather than failing.
            entity.IdentificationNumber = (string)addressElement.Element(CommonXmlName.TypIdentificationNumber);
            entity.TaxIdentificationNumber = (string)addressElement.Element(CommonXmlName.TypTaxIdentificationNumber);
            entity.CompanyName = (string)addressElement.Element(CommonXmlName.TypCompany);
            entity.Name = (string)addressElement.Element(CommonXmlName.TypName);
            entity.Division = (string)addressElement.Element(CommonXmlName.TypDivision);
            entity.Street = (string)addressElement.Element(CommonXmlName.TypStreet);
            entity.Zip = (string)addressElement.Element(CommonXmlName.TypZip);
            entity.City = (string)addressElement.Element(CommonXmlName.TypCity);

            // Country is set only when a country element exists; otherwise it keeps whatever the
            // entity already held.
            if (countryElement != null)
            {
                entity.Country = (string)countryElement.Element(CommonXmlName.TypIds);
            }

            entity.Email = (string)elementHeader.Element(AddressBookXmlName.AdbEmail);
            entity.Phone = (string)elementHeader.Element(AddressBookXmlName.AdbPhone);
            entity.MobilePhone = (string)elementHeader.Element(AddressBookXmlName.AdbMobile);
            entity.Fax = (string)elementHeader.Element(AddressBookXmlName.AdbFax);
            entity.Web = (string)elementHeader.Element(AddressBookXmlName.AdbWeb);
            entity.SellingPriceType = (string)elementHeader.Element(AddressBookXmlName.AdbPriceIds);
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // Returns 0 when the header is missing, while a header without an id still throws on
            // the int cast.
            var header = element.Element(AddressBookXmlName.AdbAddressBookHeader);
            if (header is null)
            {
                return 0;
            }
            return (int)header.Element(AddressBookXmlName.AdbId);
        }

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            Progress = progressMessage;
            Counter = new SynchronizationCounter(Progress, ProgressMessage);
            // The PhId index is created after the base preparation, and AfterImportEntities drops
            // it once the base has finished.
            base.BeforeProcessImport(progressMessage);
            BusinessPartnerRepository.CreateIndexOnPhId();
        }

        protected override void AfterImportEntities(IEnumerable<ImportEntity<BusinessPartner>> importedEntities, List<IdPhIdHolder> deletedEntities)
        {
            base.AfterImportEntities(importedEntities, deletedEntities);
            Progress.Report(ProgressMessage);
            BusinessPartnerRepository.DropIndexOnPhId();
        }

        public SynchronizationResultDetail ProcessImportResponse()
        {
            List<XDocument> xResponse;
            try
            {
                // A missing reply directory or file is not treated as an error: the current
                // SynchronizationResult is returned unchanged.
                xResponse = FileService.LoadXmlsFromDir(GetImportedXmlPath());
            }
            catch (DirectoryNotFoundException)
            {
                return SynchronizationResult;
            }
            catch (FileNotFoundException)
            {
                return SynchronizationResult;
            }

            // Replies are matched against the partners that still need synchronization, fetched
            // once before the loop.
            var entityList = BusinessPartnerRepository.GetBusinessPartnersToSynchronize();
            var responseManager = new AddressBookResponseManagerHelper();

            foreach (var xo in xResponse)
            {
                // Company key and unit identification run for every reply document before its
                // contents are applied.
                GetCompanyKey(xo);
                DoUnitIdentification(xo);
                responseManager.ProcessResponse(xo, entityList, BusinessPartnerRepository, SynchronizationResult);
            }
            return SynchronizationResult;
        }
    }
}
