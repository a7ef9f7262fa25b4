/*
 * Handles the single, non-paged response XML returned for this cash box. GetXmlForImport rejects a
 * file that lacks the import-response element. ParseEntityProperties rejects a response whose
 * device GUID or cash box name does not match the local device and active company, and it captures
 * the pack number. Nothing is persisted: ImportEntities does nothing, GetAllEntitiesFromDb returns
 * an empty list and every PhId is 0.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Services.DeviceId;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Xml
{
    public class ResponseImportManager : ImportManagerBase<ResponseInfo>
    {
        protected override XName ResponsePackSubRootElementName
        {
            get
            {
                return CommonXmlName.RspResponsePackItem;
            }
        }

        protected override AgendaType AgendaType
        {
            get
            {
                return AgendaType.Company;
            }
        }

        protected override string PhExportAgendaName
        {
            get
            {
                return "Kasa";
            }
        }

        protected override bool IsPagedXml
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Set only when the response carries a pack number that parses as an integer; otherwise it
        /// keeps its previous value, which starts as null.
        /// </summary>
        public int? PohodaPackNum { get; set; }

        protected override string ProgressMessage
        {
            get
            {
                return Strings.SynchronizationOfSaleVouchersResponse;
            }
        }

        protected override List<XDocument> GetXmlForImport(Company company, bool isTestCompany)
        {
            XDocument importedXml = FileService.LoadXmlFromFile(GetImportedXmlPath());
            // Missing documents or roots count as "no element", so they raise the same
            // SynchronizationException.
            if (!ContainsImportResponseElement(importedXml))
            {
                throw new SynchronizationException(SynchronizationExceptionType.KasaXmlMissingElement, Strings.ResponseElementNotFound);
            }

            return new List<XDocument>
            {
                importedXml
            };
        }

        protected override Task ImportEntities(IEnumerable<ImportEntity<ResponseInfo>> importedEntities, List<IdPhIdHolder> storedEntities)
        {
            // Returns a completed task without storing anything, because a response has no
            // entities to import.
            return Task.CompletedTask;
        }

        protected override Task<ResponseInfo> SaveEntity(ImportEntity<ResponseInfo> importedEntity)
        {
            return Task.FromResult(importedEntity.Entity);
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<ResponseInfo> importedEntity)
        {
            var cashBoxGuidElement = element.Descendants(CashBoxXmlName.RalsaLioDeviceGuid).FirstOrDefault();
            // The GUID text is compared ignoring case in the current culture, so upper-case and
            // lower-case GUID text in the XML both match; a missing element also counts as a
            // mismatch.
            if (cashBoxGuidElement == null || !string.Equals(ContainerProvider.Resolve<IPhDeviceIdService>().GetPhDeviceId().ToString(), cashBoxGuidElement.Value, System.StringComparison.CurrentCultureIgnoreCase))
            {
                throw new SynchronizationException(SynchronizationExceptionType.WrongDeviceId, Strings.WrongDeviceId);
            }

            var cashBoxNameElement = element.Descendants(CashBoxXmlName.RalsaLioName).FirstOrDefault();
            // The name comparison uses `!=`, which is ordinal and case-sensitive, so names that
            // differ only in case are rejected.
            if (cashBoxNameElement == null || cashBoxNameElement.Value != CompanyCacheProvider.ActiveCompany.CashBoxName)
            {
                throw new SynchronizationException(SynchronizationExceptionType.WrongCashboxName, Strings.WrongCashboxName);
            }

            var kasaRalsaLioPackNum = element.Descendants(CompanyXmlName.KasaRalsaLioPackNum).FirstOrDefault();
            if (kasaRalsaLioPackNum != null)
            {
                int parseResult;
                // Non-numeric text is ignored silently and leaves PohodaPackNum unchanged.
                if (int.TryParse((string)kasaRalsaLioPackNum, out parseResult))
                {
                    PohodaPackNum = parseResult;
                }
            }
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // used for validation of existing entities, but this manager doesnt have any, because of response import
            return 0;
        }

        private bool ContainsImportResponseElement(XDocument document)
        {
            // Evaluates to false when the document or its root is null.
            return document?.Root?.Descendants(CashBoxXmlName.RalsaLioImportResponse).Any() ?? false;
        }

        protected override List<IdPhIdHolder> GetAllEntitiesFromDb()
        {
            // An empty list means the import has no stored entities to compare against or delete.
            return new List<IdPhIdHolder>();
        }
    }
}
