/*
 * Imports stock items from paged XML into the company database and rebuilds the rows that depend
 * on them. The constructor loads lookup maps from PhId to Id for warehouse divisions, warehouse
 * categories and selling prices. BeforeProcessImport clears every dependent table and adjusts
 * indexes. ParseEntityProperties then turns each element into a stock item with its prices and
 * categories, and queues set, package and tied-item links in shared lists. SaveEntity writes each
 * item with its prices and categories as it is parsed. AfterImportEntities runs once all items
 * exist: it resolves the queued links by PhId, saves them, and turns deleted items on delayed
 * documents into text items.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Converters;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Models.Extensions;
using ralsaLio.Resources;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils.Extensions;
using ralsaLio.Utils.Calculations;
using ralsaLio.Eet;

namespace ralsaLio.Xml
{
	/// <summary>
	/// Import manager for stock items. It is built on ImportManagerBase, which drives the parse and
	/// save steps and supplies Repository and SynchronizationResult.
	/// </summary>
	public class StockItemImportManager : ImportManagerBase<Models.StockItem>
    {
        /// <summary>
        /// Maps from a PhId to a database Id, built in the constructor from rows not flagged
        /// deleted. A PhId missing from a map means the related record was not imported, so the
        /// reference is skipped.
        /// </summary>
        public IDictionary<int, Guid> WarehouseDivisionMap;
        public IDictionary<int, Guid> WarehouseCategoryMap;
        public IDictionary<int, Guid> SellingPriceMap;

        /// <summary>
        /// Full list of selling prices that are not flagged deleted. Unnamed set, package and tied
        /// prices are looked up here so their code can fill the missing name.
        /// </summary>
        public List<Models.SellingPrice> SellingPrices;

        protected override AgendaType AgendaType => AgendaType.StockItem;

        protected override XName ResponsePackSubRootElementName => StockItemXmlName.LstkStock;

        protected override string PhExportAgendaName => "SKz";

        protected override bool IsPagedXml => true;

        private StockItemRepository StockItemRepository { get; set; }
        protected StockItemToWarehouseCategoryRepository StockItemToWarehouseCategoryRepository { get; set; }
        protected StockItemSellingPriceRepository StockItemSellingPriceRepository { get; set; }
        private StockItemToStockItemChildRepository StockItemToStockItemChildRepository { get; set; }
        private StockItemChildSellingPriceRepository StockItemChildSellingPriceRepository { get; set; }
        private TiedStockItemRepository TiedStockItemRepository { get; set; }
        private SettingsRepository SettingsRepository { get; set; }
        private DelayedDocumentRepository DelayedDocumentRepository { get; set; }
        private TiedStockItemSellingPriceRepository TiedStockItemSellingPriceRepository { get; set; }
        private SellingPriceRepository SellingPriceRepository { get; set; }
        private WarehouseDivisionRepository WarehouseDivisionRepository { get; set; }
        private WarehouseCategoryRepository WarehouseCategoryRepository { get; set; }
        protected override string ProgressMessage => Strings.SynchronizationOfStockItems;

        /// <summary>
        /// Assigned in BeforeProcessImport and used in SaveEntity and AfterImportEntities, so that
        /// method must run before either of them.
        /// </summary>
        private IProgress<string> Progress { get; set; }

        private SynchronizationCounter Counter { get; set; }

        /// <summary>
        /// Queued while elements are parsed and resolved only in AfterImportEntities. By then every
        /// referenced stock item should already be saved and can be found by PhId.
        /// </summary>
        private List<Models.TiedStockItemToImport> tiedStockItemsToImport = new List<Models.TiedStockItemToImport>();
        private List<Models.StockItemToStockItemChildToImport> stockItemToStockItemChildListToImport = new List<Models.StockItemToStockItemChildToImport>();

        /// <summary>
        /// Guard AddRange on the two queues above, so that concurrent ParseEntityProperties calls
        /// never append to a list at the same moment.
        /// </summary>
        private readonly object
            tiedStockItemsToImportLock = new object(),
            stockItemToStockItemChildToImportLock = new object();

        /// <summary>
        /// Starts true and is cleared by ParseTiedStockItem when any attach item lacks its
        /// NotExpedite element. SaveTiedStockItems then saves no tied items at all and adds a
        /// message instead.
        /// </summary>
        public bool HasTiedStockItemsNotExpediteElement = true;

        /// <summary>
        /// The base constructor receives the stock item repository, and the cast below recovers its
        /// concrete type. The maps are filled here, so their contents are fixed when the manager is
        /// constructed.
        /// </summary>
        public StockItemImportManager() : base(ContainerProvider.Resolve<StockItemRepository>())
        {
            StockItemRepository = Repository as StockItemRepository;

            StockItemToWarehouseCategoryRepository = ContainerProvider.Resolve<StockItemToWarehouseCategoryRepository>();
            StockItemSellingPriceRepository = ContainerProvider.Resolve<StockItemSellingPriceRepository>();
            SellingPriceRepository = ContainerProvider.Resolve<SellingPriceRepository>();
            WarehouseDivisionRepository = ContainerProvider.Resolve<WarehouseDivisionRepository>();
            WarehouseCategoryRepository = ContainerProvider.Resolve<WarehouseCategoryRepository>();
            TiedStockItemRepository = ContainerProvider.Resolve<TiedStockItemRepository>();
            SettingsRepository = ContainerProvider.Resolve<SettingsRepository>();
            DelayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>();
            TiedStockItemSellingPriceRepository = ContainerProvider.Resolve<TiedStockItemSellingPriceRepository>();
            StockItemToStockItemChildRepository = ContainerProvider.Resolve<StockItemToStockItemChildRepository>();
            StockItemChildSellingPriceRepository = ContainerProvider.Resolve<StockItemChildSellingPriceRepository>();

            CreateWarehouseCategoryMap();
            CreateWarehouseDivisionMap();
            CreateSellingPriceMap();
        }

        /// <summary>
        /// Progress and Counter are set before the base call and the table and index work, so later
        /// steps can report progress.
        /// </summary>
        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            Progress = progressMessage;
            Counter = new SynchronizationCounter(Progress, ProgressMessage);

            base.BeforeProcessImport(progressMessage);

            // Dependent rows are always rebuilt from the XML, so every link and price table is
            // emptied before any new rows are inserted.
            DeleteAllEntitiesInRelatedRepositories();

            // The StockItemId index on selling prices is dropped while prices are inserted item by
            // item, and recreated in AfterImportEntities. The PhId index on stock items exists
            // only for the duration of the import and is dropped again at its end.
            StockItemSellingPriceRepository.DropStockItemIdIndex();
            StockItemRepository.CreateIndexOnPhId();
        }

        /// <summary>
        /// Overridable so that a derived manager can change which dependent tables are cleared.
        /// </summary>
        protected virtual void DeleteAllEntitiesInRelatedRepositories()
        {
            StockItemToWarehouseCategoryRepository.DeleteAll();
            StockItemSellingPriceRepository.DeleteAll();
            StockItemToStockItemChildRepository.DeleteAll();
            StockItemChildSellingPriceRepository.DeleteAll();
            TiedStockItemSellingPriceRepository.DeleteAll();
            TiedStockItemRepository.DeleteAll();
        }

        /// <summary>
        /// The order of steps below matters. The set and package step can flag parent items as
        /// deleted before the tied-item step queries items with DeletedRecord.Without.
        /// deletedStockItems comes from the base class and feeds the delayed-document step.
        /// </summary>
        protected override void AfterImportEntities(IEnumerable<ImportEntity<Models.StockItem>> importedEntities, List<IdPhIdHolder> deletedStockItems)
        {
            base.AfterImportEntities(importedEntities, deletedStockItems);

            Progress.Report(ProgressMessage);

            // Recreates the index dropped in BeforeProcessImport, now that every item's prices
            // have been inserted.
            StockItemSellingPriceRepository.CreateStockItemIdIndex();

            SaveStockItemToStockItemChildList();
            DeleteTiedStockItemsRelatedToImportedStockItems();
            SaveTiedStockItems();
            SetIsWeightEanUsed();
            // Only the Ids of deleted stock items are needed; their PhIds are ignored.
            FromDeletedStockItemsCreateTextItemsOnDelayedDocuments(deletedStockItems.Select(i => i.Id).ToList());

            // Matches CreateIndexOnPhId in BeforeProcessImport. The GetByPhId lookups in the steps
            // above ran while that index was present.
            StockItemRepository.DropIndexOnPhId();
        }

        /// <summary>
        /// Saves one parsed item, then inserts its selling prices and category links built during
        /// parsing. The work is synchronous and the result is wrapped in a completed Task.
        /// </summary>
        protected override Task<Models.StockItem> SaveEntity(ImportEntity<Models.StockItem> importedEntity)
        {
            var insertedEntity = Repository.InsertOrUpdate(importedEntity);

            SaveStockItemSellingPrices(importedEntity.Entity);
            SaveStockItemWarehouseCategories(importedEntity.Entity);

            Counter.SavedEntitiesCount++;

            return Task.FromResult(insertedEntity);
        }

        /// <summary>
        /// Fills a stock item from one XML element. Explicit (int) and (decimal) casts on a missing
        /// element throw ArgumentNullException, so StkId, StkReservation and StkReclamation are
        /// required. Casts to string or nullable types return null for a missing element.
        /// </summary>
        protected override void ParseEntityProperties(XElement element, ImportEntity<Models.StockItem> importedEntity)
        {
            var entity = importedEntity.Entity;
            var stockHeaderElements = element.Element(StockItemXmlName.StkStockHeader);

            if (stockHeaderElements == null)
            {
                throw new Exception("Error when parsing XmlStockItem, stockHeader element not found");
            }

            // Each parse gives the entity a new Guid. The price and category rows built below
            // carry this Id as their StockItemId.
            entity.Id = Guid.NewGuid();

            entity.PhId = (int)stockHeaderElements.Element(StockItemXmlName.StkId);
            entity.Type = (int)ParseItemTemplateType((string)stockHeaderElements.Element(StockItemXmlName.StkStockType));
            entity.Code = (string)stockHeaderElements.Element(StockItemXmlName.StkCode);
            entity.CodeNormalized = entity.Code.NormalizeForSearch();
            entity.Name = (string)stockHeaderElements.Element(StockItemXmlName.StkName);
            entity.NameNormalized = entity.Name.NormalizeForSearch();
            entity.AdditionalText = (string)stockHeaderElements.Element(StockItemXmlName.StkNameComplement);
            // A missing count becomes 0 instead of throwing.
            entity.Quantity = (decimal?)stockHeaderElements.Element(StockItemXmlName.StkCount) ?? default(decimal);
            entity.DiscountPercentage = 0;
            entity.UnitOfMeasurement = (string)stockHeaderElements.Element(StockItemXmlName.StkUnit);
            entity.Ean = (string)stockHeaderElements.Element(StockItemXmlName.StkEan);
            entity.EanNormalized = entity.Ean.NormalizeForSearch();
            entity.Plu = (int?)stockHeaderElements.Element(StockItemXmlName.StkPlu);
            // PLU 42 gives "42", and a missing PLU gives an empty string rather than null.
            entity.PluString = entity.Plu == null ? string.Empty : entity.Plu.Value.ToString();
            // Serial number and batch default to false when their element is missing. HasSales
            // defaults to true, so only an explicit false marks an item as not for sale.
            entity.HasSerialNumber = (stockHeaderElements.Element(StockItemXmlName.StkIsSerialNumber) != null && (bool)stockHeaderElements.Element(StockItemXmlName.StkIsSerialNumber));
            entity.HasBatch = (stockHeaderElements.Element(StockItemXmlName.StkIsBatch) != null && (bool)stockHeaderElements.Element(StockItemXmlName.StkIsBatch));
            entity.HasSales = stockHeaderElements.Element(StockItemXmlName.StkIsSales) == null || (bool)stockHeaderElements.Element(StockItemXmlName.StkIsSales);

            var sellingPriceElement = stockHeaderElements.Element(StockItemXmlName.StkSellingPrice);
            // Called only after Ean and EanNormalized have been set above.
            entity.IsWeightEan = entity.HasWeightEan();
            entity.UnitPrice = (sellingPriceElement).ToDecimalOrDefault(decimal.Zero);
            // True only when the selling price element exists and its payVAT attribute parses as
            // true. A missing attribute casts to null and gives false.
            entity.IsVatIncluded = sellingPriceElement != null && (bool?)sellingPriceElement.Attribute("payVAT") == true;
            entity.VatRate = (int)VatSortTypeXml.GetVatSortType((string)stockHeaderElements.Element(StockItemXmlName.StkSellingRateVat));

            entity.PhReservedQuantity = (decimal)stockHeaderElements.Element(StockItemXmlName.StkReservation);
            entity.ReclamationQuantity = (decimal)stockHeaderElements.Element(StockItemXmlName.StkReclamation);

            var servicedElemnt = stockHeaderElements.Element(StockItemXmlName.StkService);
            // A missing service element gives 0, unlike reservation and reclamation above, which
            // throw when their element is missing.
            entity.ServicedQuantity = servicedElemnt == null ? default(decimal) : (decimal)servicedElemnt;

            entity.EetItemType = GetEetItemTypeFromXml(stockHeaderElements);

            // Prices are parsed with the new entity Id and then linked to SellingPrice rows
            // through SellingPriceMap, before they are copied into StockItemSellingPrice models.
            var sellingPrices = ParseItemTemplateSellingPrices(element.Element(StockItemXmlName.StkStockPriceItem), entity.Id);
            SetRelationsToSellingPrice(sellingPrices);

            entity.SellingPrices = GetStockItemSellingPrices(sellingPrices, entity);

            // Items not for sale never queue set, package or tied links. Their components and
            // attachments are ignored.
            if (entity.HasSales)
            {
                // Only Suite and Complet items, parsed from "package" and "set", carry component
                // rows in StkStockDetail.
                if (entity.Type == (int)StockItemType.Suite || entity.Type == (int)StockItemType.Complet)
                {
                    var stockItemToStockItemChildList = ParseStockItemToStockItemChild(element.Element(StockItemXmlName.StkStockDetail), entity.PhId);

                    if (stockItemToStockItemChildList != null && stockItemToStockItemChildList.Any())
                        lock (stockItemToStockItemChildToImportLock)
                            stockItemToStockItemChildListToImport.AddRange(stockItemToStockItemChildList);
                }

                // Tied items are queued for every type that is for sale. If any attach item lacks
                // NotExpedite, the parse returns an empty list and clears
                // HasTiedStockItemsNotExpediteElement.
                var tiedStockItems = ParseTiedStockItem(element.Element(StockItemXmlName.StkStockAttach), entity.PhId);

                if (tiedStockItems != null && tiedStockItems.Any())
                    lock (tiedStockItemsToImportLock)
                        tiedStockItemsToImport.AddRange(tiedStockItems);
            }

            SetWarehouseDivision(entity, stockHeaderElements);
            SetWarehouseCategory(entity, stockHeaderElements);
            // Runs last, once quantities, prices and VAT are set on the entity, using a
            // calculation service created for today's date.
            DocumentCalculationServiceProvider.Instance.CreateDocumentCalculationService(DateTime.Today).RecalculateStockItem(entity);
        }

        /// <summary>
        /// Reads only the PhId, without parsing the rest. It returns 0 when the stock header is
        /// missing, instead of throwing as ParseEntityProperties does.
        /// </summary>
        protected override int ParsePhIdFromElement(XElement element)
        {
            var stockHeader = element.Element(StockItemXmlName.StkStockHeader);

            if (stockHeader == null)
            {
                return 0;
            }

            return (int)stockHeader.Element(StockItemXmlName.StkId);
        }

        /// <summary>
        /// ToDictionary throws if two non-deleted categories share a PhId. The same holds for the
        /// division and selling price maps below.
        /// </summary>
        private void CreateWarehouseCategoryMap()
        {
            WarehouseCategoryMap = WarehouseCategoryRepository
                .GetQuery(DeletedRecord.Without)
                .ToDictionary(i => i.PhId, i => i.Id);
        }

        /// <summary>
        /// Divisions with PhId 0 are left out. A storage id of 0 on a set or tied component is
        /// therefore never found in this map, and the checks later treat 0 as having no storage.
        /// </summary>
        private void CreateWarehouseDivisionMap()
        {
            WarehouseDivisionMap = WarehouseDivisionRepository
                .GetQuery(DeletedRecord.Without)
                .Where(i => i.PhId != 0)
                .ToDictionary(i => i.PhId, i => i.Id);
        }

        /// <summary>
        /// SellingPrices is kept as a list next to the map because the name fallback needs each
        /// price's Code, not just its Id.
        /// </summary>
        private void CreateSellingPriceMap()
        {
            SellingPrices = SellingPriceRepository
                .GetQuery(DeletedRecord.Without)
                .ToList();

            SellingPriceMap = SellingPrices.ToDictionary(i => i.PhId, i => i.Id);
        }

        private void SetWarehouseDivision(Models.StockItem stockItem, XElement element)
        {
            var storageElement = element.Element(StockItemXmlName.StkStorage);
            if (storageElement != null)
            {
                // If the storage element exists but has no TypId, this cast throws. An id that is
                // not in the map leaves WarehouseDivisionId as it was.
                var typeId = (int)storageElement.Element(CommonXmlName.TypId);

                if (WarehouseDivisionMap != null && WarehouseDivisionMap.ContainsKey(typeId))
                {
                    stockItem.WarehouseDivisionId = WarehouseDivisionMap[typeId];
                }
            }
        }

        /// <summary>
        /// Builds one link per category PhId found in the map, and skips unknown PhIds. The links
        /// are saved by SaveStockItemWarehouseCategories in SaveEntity.
        /// </summary>
        private void SetWarehouseCategory(Models.StockItem stockItem, XElement element)
        {
            var categoriesElement = element.Element(StockItemXmlName.StkCategories);
            if (categoriesElement != null)
            {
                // Descendants finds category ids at any depth under StkCategories. A PhId listed
                // twice produces two link rows.
                foreach (var categoryPhId in categoriesElement.Descendants(StockItemXmlName.StkIdCategory))
                {
                    var phId = (int)categoryPhId;

                    if (WarehouseCategoryMap != null && WarehouseCategoryMap.ContainsKey(phId))
                    {
                        var warehouseCategoryId = WarehouseCategoryMap[phId];

                        stockItem.StockItemWarehouseCategories.Add(new Models.StockItemToWarehouseCategory
                        {
                            Id = Guid.NewGuid(),
                            StockItemId = stockItem.Id,
                            WarehouseCategoryId = warehouseCategoryId
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Copies each parsed price into a StockItemSellingPrice and sets its StockItemId to the
        /// entity being parsed. It returns an empty list for no prices.
        /// </summary>
        private List<Models.StockItemSellingPrice> GetStockItemSellingPrices(List<Models.StockItemSellingPriceToImport> stockItemSellingPricesToImport,
            Models.StockItem stockItem)
        {
            List<Models.StockItemSellingPrice> stockItemSellingPrices = new List<Models.StockItemSellingPrice>();
            foreach (var stockItemSellingPriceToImport in stockItemSellingPricesToImport)
            {
                Models.StockItemSellingPrice stockItemSellingPrice = new Models.StockItemSellingPrice();
                stockItemSellingPrice.Copy(stockItemSellingPriceToImport);
                stockItemSellingPrice.StockItemId = stockItem.Id;

                stockItemSellingPrices.Add(stockItemSellingPrice);
            }

            return stockItemSellingPrices;
        }

        /// <summary>
        /// Overridable hook. The base behaviour inserts the prices attached to the item during
        /// parsing.
        /// </summary>
        protected virtual void SaveStockItemSellingPrices(Models.StockItem stockItem)
        {
            StockItemSellingPriceRepository.InsertAll(stockItem.SellingPrices, true);
        }

        /// <summary>
        /// Resolves the queued set and package component links now that all items are saved. A
        /// parent whose component cannot be found is flagged deleted. Any link already built for
        /// that parent is dropped, together with its prices, before anything is saved.
        /// </summary>
        private void SaveStockItemToStockItemChildList()
        {
            var stockItemToStockItemChildrenToSave = new List<Models.StockItemToStockItemChild>();
            var stockItemChildSellingPricesToSave = new List<Models.StockItemChildSellingPriceToImport>();
            var stockItemChildPhIdHolders = new List<Models.StockItem>();

            // Example: a set has components A and B. A is found, so a link and its prices are
            // built. B is missing, so the set is collected, then flagged deleted, and the link to
            // A and its prices are removed before saving.
            foreach (var stockItemToStockItemChildToImport in stockItemToStockItemChildListToImport)
            {
                var stockItem = Repository.GetByPhId(stockItemToStockItemChildToImport.StockItemPhId, DeletedRecord.Without);
                var stockItemChild = Repository.GetByPhId(stockItemToStockItemChildToImport.StockItemChildPhId, DeletedRecord.Without);

                // Items are queued only when HasSales was true at parse time. This re-checks the
                // saved row.
                if (!stockItem.HasSales)
                {
                    continue;
                }

                // The message depends on the component's storage. A nonzero storage PhId that is
                // not in WarehouseDivisionMap means the component sits in a warehouse that was not
                // imported. Any other case gets the generic "not imported" message. Each message
                // is added at most once.
                if (stockItemChild == null)
                {
                    if (stockItemToStockItemChildToImport.StoragePhId != 0 && !WarehouseDivisionMap.ContainsKey(stockItemToStockItemChildToImport.StoragePhId))
                    {
                        if (!SynchronizationResult.Messages.Contains(Strings.StockItemChildInNotImportedWarehouse))
                            SynchronizationResult.Messages.Add(Strings.StockItemChildInNotImportedWarehouse);
                    }
                    else
                    {
                        if (!SynchronizationResult.Messages.Contains(Strings.StockItemChildNotImported))
                            SynchronizationResult.Messages.Add(Strings.StockItemChildNotImported);
                    }
                    stockItemChildPhIdHolders.Add(stockItem);
                    continue;
                }

                var stockItemToStockItemChild = new Models.StockItemToStockItemChild
                {
                    Id = Guid.NewGuid(),
                    StockItemId = stockItem.Id,
                    StockItemChildId = stockItemChild.Id,
                    Quantity = stockItemToStockItemChildToImport.Quantity
                };

                stockItemToStockItemChildrenToSave.Add(stockItemToStockItemChild);

                // The prices receive the new link Id as StockItemRelationId before the link is
                // saved. RemoveEntitiesWhereStockItemsWasDeleted relies on this Id to drop them.
                foreach(var stockItemChildSellingPrice in stockItemToStockItemChildToImport.StockItemChildSellingPrices)
                {
                    stockItemChildSellingPrice.StockItemRelationId = stockItemToStockItemChild.Id;
                }

                // Links unnamed prices to a SellingPrice and fills their name from its code. Named
                // prices get only the Id from the map.
                SetRelationsToSellingPrice(stockItemToStockItemChildToImport.StockItemChildSellingPrices);

                stockItemChildSellingPricesToSave.AddRange(stockItemToStockItemChildToImport.StockItemChildSellingPrices);
            }

            // Flags the collected parents IsDeleted before the save below. SaveTiedStockItems,
            // which runs next, then queries items with DeletedRecord.Without.
            DeleteStockItemsWhereChildItemsIsNotInUsedWarehouse(stockItemChildPhIdHolders);

            RemoveEntitiesWhereStockItemsWasDeleted(stockItemChildPhIdHolders.Select(s => s.Id), stockItemToStockItemChildrenToSave, stockItemChildSellingPricesToSave);

            SaveStockItemToStockItemChildren(stockItemToStockItemChildrenToSave, stockItemChildSellingPricesToSave);
        }

        /// <summary>
        /// Overridable. The base behaviour inserts the links first and then their prices.
        /// </summary>
        protected virtual void SaveStockItemToStockItemChildren(IEnumerable<Models.StockItemToStockItemChild> stockItemToStockItemChildren, IEnumerable<Models.StockItemChildSellingPriceToImport> stockItemChildSellingPricesToImport)
        {
            StockItemToStockItemChildRepository.InsertAll(stockItemToStockItemChildren, true);
            SaveStockItemChildSellingPrices(stockItemChildSellingPricesToImport);
        }

        /// <summary>
        /// Copies each import model into a StockItemChildSellingPrice and inserts them together.
        /// </summary>
        private void SaveStockItemChildSellingPrices(IEnumerable<Models.StockItemChildSellingPriceToImport> stockItemChildSellingPricesToImport)
        {
            var stockItemChildSellingPrices = new List<Models.StockItemChildSellingPrice>();
            foreach (var stockItemChildSellingPriceToImport in stockItemChildSellingPricesToImport)
            {
                var stockItemChildSellingPrice = new Models.StockItemChildSellingPrice();
                stockItemChildSellingPrice.Copy(stockItemChildSellingPriceToImport);

                stockItemChildSellingPrices.Add(stockItemChildSellingPrice);
            }

            StockItemChildSellingPriceRepository.InsertAll(stockItemChildSellingPrices, true);
        }

        /// <summary>
        /// Marks the given items deleted in memory and writes them with one UpdateAll. It does
        /// nothing for an empty list.
        /// </summary>
        private void DeleteStockItemsWhereChildItemsIsNotInUsedWarehouse(List<Models.StockItem> stockItemsWhereChildItemsIsNotInUsedWarehouse)
        {
            if (!stockItemsWhereChildItemsIsNotInUsedWarehouse.Any())
            {
                return;
            }

            foreach (var stockItemWhereChildItemsIsNotInUsedWarehouse in stockItemsWhereChildItemsIsNotInUsedWarehouse)
            {
                stockItemWhereChildItemsIsNotInUsedWarehouse.IsDeleted = true;
            }

            Repository.UpdateAll(stockItemsWhereChildItemsIsNotInUsedWarehouse);
        }

        /// <summary>
        /// Removes, from the lists still waiting to be saved, the links whose parent was flagged
        /// deleted and the prices that point to those links.
        /// </summary>
        private void RemoveEntitiesWhereStockItemsWasDeleted(IEnumerable<Guid> stockItemsGuidsWhereChildItemsIsNotInUsedWarehouse, List<Models.StockItemToStockItemChild> stockItemToStockItemChildren,
            List<Models.StockItemChildSellingPriceToImport> stockItemChildSellingPricesToImport)
        {
            if (!stockItemsGuidsWhereChildItemsIsNotInUsedWarehouse.Any())
            {
                return;
            }

            var stockItemToStockItemChildrenToRemove = stockItemToStockItemChildren.Where(s => stockItemsGuidsWhereChildItemsIsNotInUsedWarehouse.Contains(s.StockItemId));
            // The link ids are materialised with ToList before RemoveAll runs. The lazy query
            // above reads the same list, and after removal it would no longer yield the removed
            // links.
            var guidsOfstockItemToStockItemChildrenToRemove = stockItemToStockItemChildrenToRemove.Select(s => s.Id).ToList();

            stockItemToStockItemChildren.RemoveAll(s => stockItemToStockItemChildrenToRemove.Contains(s));

            stockItemChildSellingPricesToImport.RemoveAll(s => guidsOfstockItemToStockItemChildrenToRemove.Contains(s.StockItemRelationId));
        }

        /// <summary>
        /// Empty in this class. It is called from AfterImportEntities before the tied items are
        /// saved, and a derived class can override it.
        /// </summary>
        protected virtual void DeleteTiedStockItemsRelatedToImportedStockItems()
        {

        }

        /// <summary>
        /// Resolves the queued tied items by PhId and saves the links and their prices. It is all
        /// or nothing on the NotExpedite check: if any parsed attach item lacked the element,
        /// nothing is saved.
        /// </summary>
        private void SaveTiedStockItems()
        {
            if (!tiedStockItemsToImport.Any())
            {
                return;
            }

            // The message is added only once per synchronization result, and no tied items are
            // saved in this case.
            if (!HasTiedStockItemsNotExpediteElement)
            {
                if (SynchronizationResult.Messages.Any() &&
                    SynchronizationResult.Messages.Contains(Strings.TiedStockItemHasnotNotExpediteElement))
                {
                    return;
                }

                SynchronizationResult.Messages.Add(Strings.TiedStockItemHasnotNotExpediteElement);
                return;
            }

            var tiedStockItems = new List<Models.TiedStockItem>();
            var tiedStockItemSellingPricesToImport = new List<Models.TiedStockItemSellingPriceToImport>();

            foreach (var tiedStockItemToImport in tiedStockItemsToImport)
            {
                // A parent that is not found, because it was not imported or is flagged deleted,
                // is skipped without a message.
                var stockItemId = Repository.GetByPhId(tiedStockItemToImport.StockItemPhId, DeletedRecord.Without)?.Id;
                if (stockItemId == null)
                {
                    continue;
                }

                // A missing tied item produces a message only when its storage id is nonzero and
                // not in WarehouseDivisionMap. Any other missing tied item is skipped without a
                // message.
                var tiedStockItemPhIdHolder = Repository.GetByPhId(tiedStockItemToImport.TiedStockItemPhId, DeletedRecord.Without);
                if (tiedStockItemPhIdHolder == null)
                {
                    if (tiedStockItemToImport.StorageId != 0 && !WarehouseDivisionMap.ContainsKey(tiedStockItemToImport.StorageId))
                    {
                        if (!SynchronizationResult.Messages.Contains(Strings.TiedStockItemInNotImportedWarehouse))
                            SynchronizationResult.Messages.Add(Strings.TiedStockItemInNotImportedWarehouse);
                    }
                    continue;
                }

                // Tied items that are not for sale are skipped, as parents that are not for sale
                // were skipped when queued.
                if (!tiedStockItemPhIdHolder.HasSales)
                {
                    continue;
                }

                var tiedStockItem = new Models.TiedStockItem
                {
                    Id = Guid.NewGuid(),
                    IsNotExpedite = tiedStockItemToImport.IsNotExpedite,
                    Quantity = tiedStockItemToImport.Quantity,
                    StockItemId = stockItemId.Value,
                    TiedStockItemId = tiedStockItemPhIdHolder.Id
                };

                tiedStockItems.Add(tiedStockItem);

                // The tied-item Id is set on each price before the relation lookup, so the saved
                // prices point to this link.
                foreach(var tiedStockItemSellingPrice in tiedStockItemToImport.TiedStockItemSellingPrices)
                {
                    tiedStockItemSellingPrice.TiedStockItemId = tiedStockItem.Id;
                }

                SetRelationsToSellingPrice(tiedStockItemToImport.TiedStockItemSellingPrices);

                tiedStockItemSellingPricesToImport.AddRange(tiedStockItemToImport.TiedStockItemSellingPrices);
            }

            SaveTiedStockItems(tiedStockItems, tiedStockItemSellingPricesToImport);
        }

        /// <summary>
        /// Inserts the links before their prices, so each price's TiedStockItemId already exists
        /// when the prices are written.
        /// </summary>
        private void SaveTiedStockItems(IEnumerable<Models.TiedStockItem> tiedStockItems, IEnumerable<Models.TiedStockItemSellingPriceToImport> tiedStockItemSellingPricesToImport)
        {
            TiedStockItemRepository.InsertAll(tiedStockItems, true);
            SaveTiedStockItemSellingPrices(tiedStockItemSellingPricesToImport);
        }

        private void SaveTiedStockItemSellingPrices(IEnumerable<Models.TiedStockItemSellingPriceToImport> tiedStockItemSellingPricesToImport)
        {
            var tiedStockItemSellingPricesToSave = new List<Models.TiedStockItemSellingPrice>();
            foreach (var tiedStockItemSellingPriceToImport in tiedStockItemSellingPricesToImport)
            {
                var tiedStockItemSellingPriceToSave = new Models.TiedStockItemSellingPrice();
                // Conversion goes through SetFromTiedStockItemSellingPriceToImport here, where the
                // other price kinds use Copy.
                tiedStockItemSellingPriceToSave.SetFromTiedStockItemSellingPriceToImport(tiedStockItemSellingPriceToImport);

                tiedStockItemSellingPricesToSave.Add(tiedStockItemSellingPriceToSave);
            }

            TiedStockItemSellingPriceRepository.InsertAll(tiedStockItemSellingPricesToSave, true);
        }

        /// <summary>
        /// Runs after all items are saved, so StockItemService evaluates the flag over the imported
        /// data before it is stored in settings.
        /// </summary>
        private void SetIsWeightEanUsed()
        {
            var stockItemService = ContainerProvider.Resolve<StockItemService>();
            SettingsRepository.SetIsWeightEanUsed(stockItemService.GetIsWeightEanUsed());
        }

        /// <summary>
        /// Sets SellingPriceId on each stock item price from SellingPriceMap. It returns early for
        /// null or empty input. Unlike the overloads below, it never fills a missing name.
        /// </summary>
        private void SetRelationsToSellingPrice(List<Models.StockItemSellingPriceToImport> stockItemSellingPricesToImport)
        {
            if (stockItemSellingPricesToImport == null || !stockItemSellingPricesToImport.Any())
                return;

            foreach (var stockItemSellingPriceToImport in stockItemSellingPricesToImport)
            {
                // The value looked up and assigned is the SellingPrice Id from the map, keyed by
                // the price's PhId.
                var stockItemId = SellingPriceMap.GetValueOrDefault(stockItemSellingPriceToImport.SellingPricePhId);
                stockItemSellingPriceToImport.SellingPriceId = stockItemId;
            }
        }

        /// <summary>
        /// For tied-item prices, a named price gets only its SellingPriceId from the map, as in the
        /// stock item overload.
        /// </summary>
        private void SetRelationsToSellingPrice(List<Models.TiedStockItemSellingPriceToImport> tiedStockItemSellingPrices)
        {
            if (tiedStockItemSellingPrices == null)
                return;

            foreach (var tiedStockItemSellingPrice in tiedStockItemSellingPrices)
            {
                if (string.IsNullOrWhiteSpace(tiedStockItemSellingPrice.Name))
                {
                    // When the price row in the XML has no name, the selling price is looked up in
                    // the full list so its code can fill the name. SingleOrDefault throws if two
                    // selling prices share a PhId, and an unknown PhId returns null, which leaves
                    // a default id and no name. The branch that keeps the name also falls back to
                    // a default id.
                    var sellingPrice = SellingPrices.SingleOrDefault(s => s.PhId == tiedStockItemSellingPrice.SellingPricePhId);
                    tiedStockItemSellingPrice.SellingPriceId = sellingPrice?.Id ?? default(Guid);
                    tiedStockItemSellingPrice.Name = sellingPrice?.Code;
                }
                else
                {
                    var stockItemId = SellingPriceMap.GetValueOrDefault(tiedStockItemSellingPrice.SellingPricePhId);
                    tiedStockItemSellingPrice.SellingPriceId = stockItemId;
                }
            }
        }

        /// <summary>
        /// Same rule as the tied-item overload above, applied to set and package component prices.
        /// It returns for null input, and an empty list passes through unchanged.
        /// </summary>
        private void SetRelationsToSellingPrice(List<Models.StockItemChildSellingPriceToImport> stockItemChildSellingPrices)
        {

            if (stockItemChildSellingPrices == null)
                return;

            foreach (var stockItemChildSellingPrice in stockItemChildSellingPrices)
            {
                // Unnamed prices take the Id and Code of the matching SellingPrice. An unknown
                // PhId leaves a default Id and a null name.
                if (string.IsNullOrWhiteSpace(stockItemChildSellingPrice.Name))
                {
                    var sellingPrice = SellingPrices.SingleOrDefault(s => s.PhId == stockItemChildSellingPrice.SellingPricePhId);
                    stockItemChildSellingPrice.SellingPriceId = sellingPrice?.Id ?? default(Guid);
                    stockItemChildSellingPrice.Name = sellingPrice?.Code;
                }
                else
                {
                    var stockItemId = SellingPriceMap.GetValueOrDefault(stockItemChildSellingPrice.SellingPricePhId);
                    stockItemChildSellingPrice.SellingPriceId = stockItemId;
                }
            }
        }

        /// <summary>
        /// Overridable hook. The base behaviour inserts the category links built by
        /// SetWarehouseCategory.
        /// </summary>
        protected virtual void SaveStockItemWarehouseCategories(Models.StockItem stockItem)
        {
            StockItemToWarehouseCategoryRepository.InsertAll(stockItem.StockItemWarehouseCategories, true);
        }

        /// <summary>
        /// A missing price block gives an empty list rather than null, so callers can iterate
        /// without a check.
        /// </summary>
        private List<Models.StockItemSellingPriceToImport> ParseItemTemplateSellingPrices(XElement itemTemplatePricesElement, Guid stockItemId)
        {
            return itemTemplatePricesElement == null
                ? new List<Models.StockItemSellingPriceToImport>()
                : itemTemplatePricesElement.Elements(StockItemXmlName.StkStockPrice).Select(i => ReadItemTemplateSellingPrice(i, stockItemId)).ToList();
        }

        /// <summary>
        /// Tied-item prices carry no owner Id here. SaveTiedStockItems sets TiedStockItemId after
        /// the link is created.
        /// </summary>
        private List<Models.TiedStockItemSellingPriceToImport> ParseTiedStockItemSellingPrices(XElement itemTemplatePricesElement)
        {
            return itemTemplatePricesElement == null ?
                new List<Models.TiedStockItemSellingPriceToImport>() :
                itemTemplatePricesElement.Elements(StockItemXmlName.StkStockPrice).Select(i => ReadTiedStockItemSellingPrice(i)).ToList();
        }

        private List<Models.StockItemChildSellingPriceToImport> ParseStockItemChildSellingPrices(XElement stockItemChildSellingPriceElements)
        {
            return stockItemChildSellingPriceElements == null ?
                new List<Models.StockItemChildSellingPriceToImport>() :
                stockItemChildSellingPriceElements.Elements(StockItemXmlName.StkStockPrice).Select(i => ReadStockItemChildSellingPrice(i)).ToList();
        }

        /// <summary>
        /// Shared by tied items and set or package components. It returns 0 when the storage
        /// element or its TypId is missing, and callers treat 0 as having no warehouse to check.
        /// </summary>
        private int ParseTiedStockItemStorageId(XElement attachItem)
        {
            var typId = attachItem.Element(StockItemXmlName.StkStorage)?.Element(CommonXmlName.TypId);
            if (typId != null)
            {
                return (int)typId;
            }

            return 0;
        }

        /// <summary>
        /// Builds the queued tied items of one stock item. It returns an empty list for a missing
        /// StkStockAttach element.
        /// </summary>
        private List<Models.TiedStockItemToImport> ParseTiedStockItem(XElement tiedStockitemsElement, int stockItemPhId)
        {
            if (tiedStockitemsElement == null)
                return new List<Models.TiedStockItemToImport>();

            var attachItems = tiedStockitemsElement.Elements(StockItemXmlName.StkAttachItem).ToList();

            // If even one attach item lacks NotExpedite, none of this item's attachments are
            // returned, and the shared flag is cleared for the whole import.
            if (!attachItems.All(i => i.Element(StockItemXmlName.StkNotExpedite) != null))
            {
                HasTiedStockItemsNotExpediteElement = false;
                return new List<Models.TiedStockItemToImport>();
            }

            // Each attach item must have StkId, NotExpedite and StkQuantity, since explicit casts
            // on a missing element throw.
            return attachItems.Select(i => new Models.TiedStockItemToImport
            {
                StockItemPhId = stockItemPhId,
                TiedStockItemPhId = (int)i.Element(StockItemXmlName.StkId),
                IsNotExpedite = (bool)i.Element(StockItemXmlName.StkNotExpedite),
                Quantity = (decimal)i.Element(StockItemXmlName.StkQuantity),
                TiedStockItemSellingPrices = ParseTiedStockItemSellingPrices(i.Element(StockItemXmlName.StkStockPriceItem)),
                StorageId = ParseTiedStockItemStorageId(i)
            }).ToList();
        }

        /// <summary>
        /// Builds the queued component links of a set or package. Each StkStockItem child must have
        /// StkId and StkQuantity, and its storage PhId falls back to 0.
        /// </summary>
        private List<Models.StockItemToStockItemChildToImport> ParseStockItemToStockItemChild(XElement stockItemToStockItemChildElement, int stockItemPhId)
        {
            if (stockItemToStockItemChildElement == null)
                return new List<Models.StockItemToStockItemChildToImport>();

            return stockItemToStockItemChildElement.Elements(StockItemXmlName.StkStockItem).Select(i => new Models.StockItemToStockItemChildToImport
            {
                StockItemPhId = stockItemPhId,
                StockItemChildPhId = (int)i.Element(StockItemXmlName.StkId),
                Quantity = (decimal)i.Element(StockItemXmlName.StkQuantity),
                StockItemChildSellingPrices = ParseStockItemChildSellingPrices(i.Element(StockItemXmlName.StkStockPriceItem)),
                StoragePhId = ParseTiedStockItemStorageId(i),
            }).ToList();
        }

        /// <summary>
        /// Builds one stock item price. Name comes from TypIds and may be null when that element is
        /// missing, while TypPrice and TypId are required. The stock item Id is set directly
        /// because it is known at parse time.
        /// </summary>
        private Models.StockItemSellingPriceToImport ReadItemTemplateSellingPrice(XElement itemTemplatePriceElement, Guid stockItemId)
        {
            return new Models.StockItemSellingPriceToImport
            {
                Id = Guid.NewGuid(),
                StockItemId = stockItemId,
                Name = (string)itemTemplatePriceElement.Element(CommonXmlName.TypIds),
                Amount = (decimal)itemTemplatePriceElement.Element(CommonXmlName.TypPrice),
                SellingPricePhId = (int)itemTemplatePriceElement.Element(CommonXmlName.TypId),
            };
        }

        /// <summary>
        /// Same element layout as the stock item price, but without an owner Id. A null or blank
        /// Name later triggers the name fallback in SetRelationsToSellingPrice.
        /// </summary>
        private Models.TiedStockItemSellingPriceToImport ReadTiedStockItemSellingPrice(XElement itemTemplatePriceElement)
        {
            return new Models.TiedStockItemSellingPriceToImport
            {
                Id = Guid.NewGuid(),
                Name = (string)itemTemplatePriceElement.Element(CommonXmlName.TypIds),
                Amount = (decimal)itemTemplatePriceElement.Element(CommonXmlName.TypPrice),
                SellingPricePhId = (int)itemTemplatePriceElement.Element(CommonXmlName.TypId),
            };
        }

        private Models.StockItemChildSellingPriceToImport ReadStockItemChildSellingPrice(XElement stockItemChildSellingPriceElement)
        {
            return new Models.StockItemChildSellingPriceToImport
            {
                Id = Guid.NewGuid(),
                Name = (string)stockItemChildSellingPriceElement.Element(CommonXmlName.TypIds),
                Amount = (decimal)stockItemChildSellingPriceElement.Element(CommonXmlName.TypPrice),
                SellingPricePhId = (int)stockItemChildSellingPriceElement.Element(CommonXmlName.TypId),
            };
        }

        /// <summary>
        /// Maps the XML type text to StockItemType. "set" gives Complet and "package" gives Suite.
        /// Any other value, including a missing element, throws and stops parsing of that element.
        /// </summary>
        private StockItemType ParseItemTemplateType(string pohodaTypeName)
        {
            switch (pohodaTypeName)
            {
                case "card":
                    return StockItemType.Card;
                case "text":
                    return StockItemType.Text;
                case "service":
                    return StockItemType.Service;
                case "set":
                    return StockItemType.Complet;
                case "product":
                    return StockItemType.Product;
                case "package":
                    return StockItemType.Suite;
                default:
                    throw new Exception("Unknown type: " + pohodaTypeName);
            }
        }

        /// <summary>
        /// Finds delayed document items that refer to the stock items deleted by this import and
        /// detaches them. Suite and Complet items keep their template but stop counting as stock
        /// items. Every other item becomes a text item with no template.
        /// </summary>
        private void FromDeletedStockItemsCreateTextItemsOnDelayedDocuments(List<Guid> deletedStockItemsGuids)
        {
            if (!deletedStockItemsGuids.Any())
            {
                return;
            }

            // Ids are queried in batches of at most 990. For 2000 ids: 990, then 990, leaving 10;
            // since 10 < 990, the last batch holds 10 and the loop ends. With exactly 990 ids, one
            // full batch is taken, then a final query runs on the empty remainder.
            var selectComplextSuiteItemLimit = 990;
            var allItemsSelectedFromDb = false;

            var delayedDocItemLists = new List<Models.DelayedDocumentItem>();
            var allDeletedStockItemsGuids = new List<Guid>();
            allDeletedStockItemsGuids.AddRange(deletedStockItemsGuids);

            while (!allItemsSelectedFromDb)
            {
                var selectedStockItemsLimit = new List<Guid>();

                // In the last batch, the remaining list itself is passed to the query, not a copy.
                if (allDeletedStockItemsGuids.Count < selectComplextSuiteItemLimit)
                {
                    allItemsSelectedFromDb = true;
                    selectedStockItemsLimit = allDeletedStockItemsGuids;
                }
                else
                {
                    selectedStockItemsLimit = allDeletedStockItemsGuids.GetRange(0, selectComplextSuiteItemLimit);
                    allDeletedStockItemsGuids.RemoveRange(0, selectComplextSuiteItemLimit);
                }

                var delayedItems = DelayedDocumentRepository.GetDelayedDocumentItemsWhereStockItemIsDeleted(selectedStockItemsLimit).ToList();

                delayedDocItemLists.AddRange(delayedItems);
            }

            // The warning is shown only when there are items and at least one of them is not a
            // Suite or Complet. For example, Suite plus Card warns, Suite alone does not, and no
            // items does not warn, even though All is true on an empty list.
            var allItemContainsOnlyComplexOrSuite = delayedDocItemLists.All(d => d.ItemTemplateType == (int?)StockItemType.Suite || d.ItemTemplateType == (int?)StockItemType.Complet);
            var warningCanBeShowed = delayedDocItemLists.Any() && !allItemContainsOnlyComplexOrSuite;

            foreach (var delayedItem in delayedDocItemLists)
            {
                if (delayedItem.ItemTemplateType == (int?)StockItemType.Suite || delayedItem.ItemTemplateType == (int?)StockItemType.Complet)
                {
                    delayedItem.IsStockItem = false;
                }
                else
                {
                    // The template link is cleared and the type set to Text, so the document line
                    // no longer refers to the deleted stock item.
                    delayedItem.ItemTemplateId = null;
                    delayedItem.ItemTemplateType = (int?)StockItemType.Text;
                    delayedItem.IsStockItem = false;
                }
            }

            // Writes every collected item in one call, including Suite and Complet items whose
            // only change is IsStockItem.
            DelayedDocumentRepository.UpdateAll(delayedDocItemLists);

            if (warningCanBeShowed && !SynchronizationResult.Messages.Contains(Strings.CheckDocumentItemsBecauseSomeWereChangedToTextItem))
            {
                SynchronizationResult.Messages.Add(Strings.CheckDocumentItemsBecauseSomeWereChangedToTextItem);
            }
        }

        /// <summary>
        /// Passes the text of StkEetItem to PhEetItemConverter, or null when the element is
        /// missing.
        /// </summary>
        private EetItemType GetEetItemTypeFromXml(XElement stockHeaderElem)
        {
            string eetItemStr = null;
            var eetItemElem = stockHeaderElem.Element(StockItemXmlName.StkEetItem);
            if (eetItemElem != null)
            {
                eetItemStr = (string)eetItemElem;
            }
            return PhEetItemConverter.Convert(eetItemStr);
        }
    }
}
