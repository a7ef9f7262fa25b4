/*
 * Imports the warehouse division tree through ImportManagerBase. Existing divisions and a temp
 * table are cleared before the import. Response elements are parsed recursively from their
 * attributes into child lists under the imported entity, and the descendants are inserted depth
 * first, each parent before its children. The negative-stock flag is inherited from the parent
 * when a division omits it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using Velsara.Common.Extensions;

namespace ralsaLio.Xml
{
    public class WarehouseDivisionImportManager : ImportManagerBase<WarehouseDivision>
    {
        protected override AgendaType AgendaType => AgendaType.WarehouseDivision;

        protected override bool IsPagedXml => false;

        protected override XName ResponsePackSubRootElementName => WarehouseDivisionXmlName.LstListStorage;

        protected override string PhExportAgendaName => "SkSt";

        protected override string ProgressMessage => Strings.SynchronizationOfWarehouseDivisions;

        public WarehouseDivisionImportManager() : base(ContainerProvider.Resolve<WarehouseDivisionRepository>())
        {
        }

        protected override void BeforeProcessImport(System.IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);
            // The table is emptied so the freshly parsed tree with its new Guids replaces the old
            // one. The cast relies on the base class holding the WarehouseDivisionRepository
            // passed in the constructor.
            Repository.DeleteAll();
            ((WarehouseDivisionRepository)Repository).DropWarehouseDivisionTopCodeTempTable();
        }

        /// <summary>
        /// The imported entity only holds the parsed tree; its descendants are inserted and the
        /// entity is returned as it is.
        /// </summary>
        protected override Task<WarehouseDivision> SaveEntity(ImportEntity<WarehouseDivision> importedEntity)
        {
            SaveWarehouseDivisions(importedEntity.Entity.Items);

            return Task.FromResult(importedEntity.Entity);
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<WarehouseDivision> importedEntity)
        {
            var warehouseDivision = importedEntity.Entity;
            // An empty Id marks the root, so top-level divisions get a null ParentId.
            warehouseDivision.Id = System.Guid.Empty;
            ParseWarehouseDivision(element, warehouseDivision);
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // Every element reports PhId 0, because each division's PhId comes from its id
            // attribute during parsing.
            return 0;
        }

        private void SaveWarehouseDivisions(IEnumerable<WarehouseDivision> warehouseDivisions)
        {
            foreach (var warehouseDivision in warehouseDivisions)
            {
                Repository.Insert(warehouseDivision);
                SaveWarehouseDivisions(warehouseDivision.Items);
            }
        }

        private void ParseWarehouseDivision(XElement element, WarehouseDivision parentWarehouseDivision)
        {
            foreach (var warehouseDivisionElement in element.Elements())
            {
                var warehouseDivision = new WarehouseDivision()
                {
                    Id = System.Guid.NewGuid(),
                    ParentId = parentWarehouseDivision.Id != System.Guid.Empty ? parentWarehouseDivision.Id : (System.Guid?)null,
                    PhId = (int)warehouseDivisionElement.Attribute("id"),
                    StoreId = (int?)warehouseDivisionElement.Attribute("idStore"),
                    Code = (string)warehouseDivisionElement.Attribute("code"),
                    Name = (string)warehouseDivisionElement.Attribute("name"),
                    IsOffered = (bool)warehouseDivisionElement.Attribute("offerTo")
                };

                // Inheritance example: a parent with the flag true and a child with no attribute
                // gives the child true; a grandchild marked false gets false and passes false on
                // to its own children. Top-level divisions inherit whatever the root entity holds.
                var allowNegInvBalanceAttribute = warehouseDivisionElement.Attribute("allowNegInvBalance");
                if (allowNegInvBalanceAttribute != null)
                {
                    warehouseDivision.AllowNegativeStockQuantity = (bool) allowNegInvBalanceAttribute;
                }
                else
                {
                    warehouseDivision.AllowNegativeStockQuantity = parentWarehouseDivision.AllowNegativeStockQuantity;
                }

                parentWarehouseDivision.Items.Add(warehouseDivision);
                // A sub-storages element makes the call recurse with this division as parent.
                var subWarehouseDivisions = warehouseDivisionElement.ElementWithPath(WarehouseDivisionXmlName.LstSubStorages);
                if (subWarehouseDivisions != null)
                {
                    ParseWarehouseDivision(subWarehouseDivisions, warehouseDivision);
                }
            }
        }
    }
}
