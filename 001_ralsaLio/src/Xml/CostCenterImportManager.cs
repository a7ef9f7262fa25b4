/*
 * Imports cost center records from an XML response into the company database by filling in the
 * settings and steps that ImportManagerBase asks for. For each element, ParseEntityProperties
 * reads its id, code and name attributes into the entity. SaveEntity then hands the entity to the
 * repository's insert-or-update.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;

namespace ralsaLio.Xml
{
    public class CostCenterImportManager : ImportManagerBase<CostCenter>
    {
        protected override AgendaType AgendaType => AgendaType.CostCenter;
        protected override XName ResponsePackSubRootElementName => CommonXmlName.LstItemCenter;
        protected override string PhExportAgendaName => "Strediska";
        protected override bool IsPagedXml => false;
        protected override string ProgressMessage => Strings.SynchronizationOfCostCenter;

        public CostCenterImportManager(CostCenterRepository costCenterRepository, SynchronizationHistoryRepository synchronizationHistoryRepository)
            : base(costCenterRepository)
        {
        }

        protected override Task<CostCenter> SaveEntity(ImportEntity<CostCenter> importedEntity)
        {
            // InsertOrUpdate runs synchronously, so its result is wrapped in an already completed
            // task.
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<CostCenter> importedEntity)
        {
            CostCenter costCenter = importedEntity.Entity;

            // A new Guid is set on every parse, so the local key never comes from the XML.
            costCenter.Id = Guid.NewGuid();
            // The explicit int cast throws if the id attribute is missing or not numeric, while
            // the string casts below give null for a missing code or name.
            costCenter.PhId = (int)element.Attribute("id");
            costCenter.Code = (string)element.Attribute("code");
            costCenter.Name = (string)element.Attribute("name");
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // Reads the same id attribute as PhId, with the same throwing cast.
            return (int)element.Attribute("id");
        }
    }
}
