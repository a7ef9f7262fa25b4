/*
 * Imports operation records from an XML response whose items sit under the LstItemActivity
 * element, building each Operation from its id, code and name attributes and saving it through the
 * operation repository. The base class drives the import and calls these overrides. After all
 * entities are processed, operations are cleaned up on documents, and the active company's
 * selected operation is cleared if it did not arrive in the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Xml
{
    public class OperationImportManager : ImportManagerBase<Operation>
    {
        protected override AgendaType AgendaType => AgendaType.Operation;

        protected override XName ResponsePackSubRootElementName => CommonXmlName.LstItemActivity;

        protected override string PhExportAgendaName => "CIN";

        protected override bool IsPagedXml => false;

        protected override string ProgressMessage => Strings.SynchronizationOfOperations;

        public OperationImportManager() : base(ContainerProvider.Resolve<OperationRepository>()) { }

        protected override Task<Operation> SaveEntity(ImportEntity<Operation> importedEntity)
        {
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<Operation> importedEntity)
        {
            Operation operation = importedEntity.Entity;
            // A fresh Guid is assigned on every parse, while PhId carries the source id attribute.
            operation.Id = Guid.NewGuid();
            // The int cast throws if the id attribute is missing, whereas the string casts below
            // yield null for an absent code or name.
            operation.PhId = (int)element.Attribute("id");
            operation.Code = (string)element.Attribute("code");
            operation.Name = (string)element.Attribute("name");
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            return (int)element.Attribute("id");
        }

        protected override void AfterImportEntities(IEnumerable<ImportEntity<Operation>> importedEntities, List<IdPhIdHolder> deletedEntities)
        {
            base.AfterImportEntities(importedEntities, deletedEntities);

            ((OperationRepository)Repository).RemoveDeletedOperationsFromDocuments();

            var activeOperationId = CompanyCacheProvider.ActiveCompany.Operation;
            // The active company's Operation value is matched against imported PhIds. For example,
            // Operation 5 with no imported entity of PhId 5 clears the selection, saves the
            // company and notifies listeners.
            if (activeOperationId.HasValue && !importedEntities.Any(i => i.Entity?.PhId == CompanyCacheProvider.ActiveCompany.Operation))
            {
                CompanyCacheProvider.ActiveCompany.Operation = null;
                ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(CompanyCacheProvider.ActiveCompany);

                Events.EventSystem.Publish<Events.ActiveCompanyChangedEvent>();
            }
        }
    }
}
