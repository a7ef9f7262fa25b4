/*
 * Imports the warehouse category tree through ImportManagerBase. Existing categories are deleted
 * before the import. Each response element is parsed recursively into child lists under the
 * imported entity, and saving inserts those descendants depth first. After the import, a category
 * with PhId 0 is inserted if none exists. While parsing, a map from PhId to the newly generated
 * Guid is filled and exposed through GetWarehouseCategoryMap.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;
using Velsara.Common.Extensions;

namespace ralsaLio.Xml
{
    public class WarehouseCategoryImportManager : ImportManagerBase<WarehouseCategory>
    {
        /// <summary>
        /// Filled only while parsing and never cleared by this class; when a PhId repeats, the
        /// first Guid is kept.
        /// </summary>
        private IDictionary<int, System.Guid> WarehouseCategoryMap;

        protected override AgendaType AgendaType => AgendaType.WarehouseCategory;

        protected override bool IsPagedXml => false;

        protected override XName ResponsePackSubRootElementName => WarehouseCategoryXmlName.LstCategoryDetail;

        protected override string PhExportAgendaName => "SkKat";

        protected override string ProgressMessage => Strings.SynchronizationOfWarehouseCategories;

        public WarehouseCategoryImportManager() : base(ContainerProvider.Resolve<WarehouseCategoryRepository>())
        {
            WarehouseCategoryMap = new Dictionary<int, System.Guid>();
        }

        protected override void BeforeProcessImport(System.IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);
            // Clearing the table first lets the freshly parsed tree, with its new Guids, replace
            // the stored categories completely.
            Repository.DeleteAll();
        }

        protected override void AfterImportEntities(IEnumerable<ImportEntity<WarehouseCategory>> importedEntities, List<Models.Helpers.IdPhIdHolder> deletedEntities)
        {
            base.AfterImportEntities(importedEntities, deletedEntities);

            // Runs after the base step, so a category with PhId 0 exists once the import ends,
            // whether or not the response contained one.
            if (Repository.GetByPhId(0, DeletedRecord.Without) == null)
            {
                Repository.Insert(WarehouseCategoryHelper.GetZeroWarehouseCategory());
            }
        }

        /// <summary>
        /// The imported entity only holds the parsed tree and is not inserted itself; only its
        /// descendants are stored, and the entity is returned as it is.
        /// </summary>
        protected override Task<WarehouseCategory> SaveEntity(ImportEntity<WarehouseCategory> importedEntity)
        {
            SaveCategoryCategories(importedEntity.Entity.Items);

            return Task.FromResult(importedEntity.Entity);
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<WarehouseCategory> importedEntity)
        {
            var warehouseCategory = importedEntity.Entity;
            // An empty Id marks the holder as the root, so ParseWarehouseCategory gives top-level
            // categories a null ParentId.
            warehouseCategory.Id = System.Guid.Empty;
            ParseWarehouseCategory(element, warehouseCategory);
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // Every element reports PhId 0, because the real PhIds are read from child elements
            // during parsing.
            return 0;
        }

        private void SaveCategoryCategories(IEnumerable<WarehouseCategory> warehouseCategories)
        {
            foreach (var warehouseCategory in warehouseCategories)
            {
                // A parent is inserted before its children, so every ParentId refers to a row that
                // has already been inserted.
                Repository.Insert(warehouseCategory);
                SaveCategoryCategories(warehouseCategory.Items);
            }
        }

        private void ParseWarehouseCategory(XElement element, WarehouseCategory parentWarehouseCategory)
        {
            foreach (var warehouseCategoryElement in element.Elements())
            {
                // The explicit int and bool casts throw when their element is missing, while the
                // string casts give null for a missing element.
                var warehouseCategory = new WarehouseCategory
                {
                    Id = System.Guid.NewGuid(),
                    ParentId = parentWarehouseCategory.Id != System.Guid.Empty ? parentWarehouseCategory.Id : (System.Guid?) null,
                    PhId = (int) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgId),
                    Name = (string) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgName),
                    Description = (string) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgDescription),
                    Sequence = (int) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgSequence),
                    IsDisplayed = (bool) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgDisplayed),
                    PictureName = (string) warehouseCategoryElement.Element(WarehouseCategoryXmlName.CtgPicture)
                };
                parentWarehouseCategory.Items.Add(warehouseCategory);
                AddToWarehouseCategoryMap(warehouseCategory);
                // A sub-categories element makes the call recurse with this category as parent, so
                // nesting depth follows the XML.
                var subWarehouseCategories = warehouseCategoryElement.ElementWithPath(WarehouseCategoryXmlName.CtgSubCategories);
                if (subWarehouseCategories != null)
                {
                    ParseWarehouseCategory(subWarehouseCategories, warehouseCategory);
                }
            }
        }

        private void AddToWarehouseCategoryMap(WarehouseCategory warehouseCategory)
        {
            if (!WarehouseCategoryMap.ContainsKey(warehouseCategory.PhId))
            {
                WarehouseCategoryMap.Add(warehouseCategory.PhId, warehouseCategory.Id);
            }
        }

        public IDictionary<int, System.Guid> GetWarehouseCategoryMap()
        {
            return WarehouseCategoryMap;
        }
    }
}
