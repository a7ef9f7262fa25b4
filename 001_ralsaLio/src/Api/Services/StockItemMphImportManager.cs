/*
 * Imports stock items from the remote API into the local company database, along with their
 * selling prices, child item relations and the selling prices of those relations.
 * BeforeProcessImport keeps the progress sink and checks whether the user gained warehouse access;
 * in that case GetEntitiesFromMph drops its date filter. ConvertToEntities maps each DTO and
 * collects relations and relation prices into shared lists. SaveEntity clears an item's old child
 * data before storing it. AfterProcessImport removes items from inaccessible divisions, writes the
 * collected lists, updates the weight EAN setting and promotes the pending warehouse rights to
 * current. Progress shows a count of saved items that is reported at most about every 100 ms.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using Newtonsoft.Json;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
    public class StockItemMphImportManager : MphImportManagerWithRepositoryBase<StockItem, StockItemDto, StockItemRepository>
    {
        private IStockItemApiService apiService;
        /// <summary>
        /// The API service is resolved from the container on first use and then cached in the
        /// field.
        /// </summary>
        protected IStockItemApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IStockItemApiService>());

        /// <summary>
        /// These lists grow across every ConvertToEntities call of one import. They are written and
        /// cleared only in AfterProcessImport, so the relations from all pages are stored after the
        /// items themselves.
        /// </summary>
        private List<StockItemToStockItemChild> StockItemToStockItemChildList { get; } = new List<StockItemToStockItemChild>();
        private List<StockItemChildSellingPrice> StockItemChildSellingPriceList { get; } = new List<StockItemChildSellingPrice>();
        private int savedEntitiesCount;
        private StockItemSellingPriceRepository stockItemSellingPriceRepository;
        private StockItemToStockItemChildRepository stockItemToStockItemChildRepository;
        private StockItemChildSellingPriceRepository stockItemChildSellingPriceRepository;
        private SettingsRepository settingsRepository;
        private StockItemService stockItemService;
        private List<WarehouseDivision> warehouseDivisions;

        /// <summary>
        /// With a nonzero count, a second line is added using N0 formatting. For example, 12345
        /// saved items appear as "(12,345)" under an en-US culture.
        /// </summary>
        protected override string ProgressMessage
        {
            get
            {
                var message = Strings.SynchronizationOfStockItems;

                if (SavedEntitiesCount > 0)
                {
                    message += Environment.NewLine + $"({SavedEntitiesCount:N0})";
                }

                return message;
            }
        }

        private IProgress<string> Progress { get; set; }

        /// <summary>
        /// A report is sent only when the value actually changes. It is also limited to these
        /// cases: the first time, after the previous 100 ms delay has finished, or when the count
        /// goes back to zero. For example, changes at 0, 30 and 120 ms report at 0 and 120 and skip
        /// 30. Progress must already be set, which BeforeProcessImport ensures.
        /// </summary>
        private int SavedEntitiesCount
        {
            get => savedEntitiesCount;
            set
            {
                if (savedEntitiesCount != value)
                {
                    savedEntitiesCount = value;

                    if (ProgressBlocker is null
                        || ProgressBlocker.Status == TaskStatus.RanToCompletion
                        || savedEntitiesCount == 0)
                    {
                        Progress.Report(ProgressMessage);
                        ProgressBlocker = Task.Delay(100);
                    }
                }
            }
        }

        /// <summary>
        /// This holds the delay task started at the last report. While it is still running, count
        /// changes are stored but not reported.
        /// </summary>
        private Task ProgressBlocker { get; set; }

        protected override AgendaType AgendaType => AgendaType.StockItem;

        private StockItemSellingPriceRepository StockItemSellingPriceRepository => stockItemSellingPriceRepository ?? (stockItemSellingPriceRepository = ContainerProvider.Resolve<StockItemSellingPriceRepository>());
        private StockItemToStockItemChildRepository StockItemToStockItemChildRepository => stockItemToStockItemChildRepository ?? (stockItemToStockItemChildRepository = ContainerProvider.Resolve<StockItemToStockItemChildRepository>());
        private StockItemChildSellingPriceRepository StockItemChildSellingPriceRepository => stockItemChildSellingPriceRepository ?? (stockItemChildSellingPriceRepository = ContainerProvider.Resolve<StockItemChildSellingPriceRepository>());
        private SettingsRepository SettingsRepository => settingsRepository ?? (settingsRepository = ContainerProvider.Resolve<SettingsRepository>());
        private StockItemService StockItemService => stockItemService ?? (stockItemService = ContainerProvider.Resolve<StockItemService>());
        /// <summary>
        /// Divisions are loaded once on first access and kept for the lifetime of this manager.
        /// Later changes to the table are not reflected in this list.
        /// </summary>
        private List<WarehouseDivision> WarehouseDivisions => warehouseDivisions ?? (warehouseDivisions = ContainerProvider.Resolve<WarehouseDivisionRepository>().GetAll().ToList());

        /// <summary>
        /// Pending rights are read from the "MphNewWarehouseRights" property. When they are not
        /// null, they are saved as the current rights at the end of the import.
        /// </summary>
        public List<WarehouseRightDto> NewWarehouseRights { get; set; }
        /// <summary>
        /// This is true when the admin flag property is set, when no current rights are stored, or
        /// when the pending rights include a division guid missing from the current ones. It makes
        /// GetEntitiesFromMph ignore the date.
        /// </summary>
        private bool AddedRightToWarehouse { get; set; }

        /// <summary>
        /// Progress is assigned before the base call, so it is already in place for the base method
        /// and for anything that runs after it.
        /// </summary>
        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            Progress = progressMessage;
            base.BeforeProcessImport(progressMessage);

            DetermineWarehouseRights();
        }

        /// <summary>
        /// Items are saved by the time the base call returns, so the child relation lists are
        /// written after their parent items exist. The weight EAN flag is computed from the final
        /// set of items. Rights are promoted last, so an exception in an earlier step leaves the
        /// pending rights in place for the next run.
        /// </summary>
        protected override async Task AfterProcessImport()
        {
            await base.AfterProcessImport();

            DeleteInaccessibleStockItems();
            SaveStockItemToStockItemChildren();
            SaveStockItemChildSellingPrices();
            SetIsWeightEanUsed();
            await ResetWarehouseRightsAppProperties();

            // The final report shows the exact count, because the throttled setter may have
            // skipped the last change.
            Progress.Report(ProgressMessage);
        }

        protected override async Task<IEnumerable<StockItemDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            // A null date asks the API for items without the date filter, so items in newly
            // accessible divisions are fetched even if they did not change since that date.
            if (AddedRightToWarehouse)
            {
                date = null;
            }

            IEnumerable<StockItemDto> mphStockItems = await ApiService.GetStockItems(date, take: take, skip: skip);
            // This runs after every page, so SynchronizationTime ends up holding the server time
            // of the last response received.
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return mphStockItems;
        }

        protected override async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            return await ApiService.GetDeletedStockItems(date);
        }

        /// <summary>
        /// Besides returning the items, this method appends each item's relations and relation
        /// prices to the shared lists as a side effect.
        /// </summary>
        protected override IEnumerable<StockItem> ConvertToEntities(IEnumerable<StockItemDto> importedEntitiesDto)
        {
            var stockItems = new List<StockItem>();

            foreach (var stockItemDto in importedEntitiesDto)
            {
                // Missing values fall back to defaults: quantities and unit price become 0, Type
                // becomes 2, IsVatIncluded becomes false, HasSales becomes true and PluString
                // becomes empty. HasSerialNumber and HasBatch come from one registration type, so
                // at most one of them is true.
                StockItem stockItem = new StockItem
                {
                    Id = stockItemDto.Guid,
                    Code = stockItemDto.Code,
                    CodeNormalized = stockItemDto.Code.NormalizeForSearch(),
                    Name = stockItemDto.Name,
                    NameNormalized = stockItemDto.Name.NormalizeForSearch(),
                    UnitOfMeasurement = stockItemDto.Unit,
                    DiscountPercentage = stockItemDto.DiscountPercentage,
                    Quantity = stockItemDto.AvailableQuantityOnApi ?? 0,
                    PhReservedQuantity = stockItemDto.PhReservedQuantity ?? 0,
                    ReclamationQuantity = stockItemDto.ComplaintQuantity,
                    Type = stockItemDto.Type ?? 2,
                    Ean = stockItemDto.Ean,
                    EanNormalized = stockItemDto.Ean.NormalizeForSearch(),
                    Plu = stockItemDto.Plu,
                    PluString = stockItemDto.Plu?.ToString() ?? string.Empty,
                    VatRate = stockItemDto.RateVat,
                    IsVatIncluded = stockItemDto.PayVat ?? false,
                    UnitPrice = stockItemDto.UnitPrice ?? 0,
                    Price = stockItemDto.Price,
                    Vat = stockItemDto.PriceVat,
                    HasSales = stockItemDto.IsSales ?? true,
                    AdditionalText = stockItemDto.AdditionalText,
                    SellingPrices = ConvertSellingPrice(stockItemDto),
                    HasSerialNumber = stockItemDto.RegistrationNumberType == RegistrationNumberType.SerialNumber,
                    HasBatch = stockItemDto.RegistrationNumberType == RegistrationNumberType.Batch,
                    EetItemType = stockItemDto.EetItemType,
                };

                // HasWeightEan is called on the finished item, so this flag is set after the
                // initializer.
                stockItem.IsWeightEan = stockItem.HasWeightEan();

                // WarehouseDivisionId stays unset when the DTO has no StorageId or when no cached
                // division has a matching PhId.
                Guid? warehouseDivisionId = GetWarehouseDivisionId(stockItemDto);

                if (warehouseDivisionId != null)
                {
                    stockItem.WarehouseDivisionId = (Guid)warehouseDivisionId;
                }

                // Relations are not attached to the item. They go into the shared list and are
                // saved in AfterProcessImport.
                foreach (StockItemToStockItemChildDto stockItemToStockItemChildDto in stockItemDto.ItemTemplateToItemTemplateChilds)
                {
                    var stockItemToStockItemChild = new StockItemToStockItemChild
                    {
                        Id = stockItemToStockItemChildDto.Guid,
                        StockItemId = stockItemToStockItemChildDto.ItemTemplateParentGuid,
                        StockItemChildId = stockItemToStockItemChildDto.ItemTemplateChildGuid,
                        Quantity = stockItemToStockItemChildDto.Quantity,
                    };

                    StockItemToStockItemChildList.Add(stockItemToStockItemChild);

                    foreach (StockItemToStockItemChildSellingPricesDto stockItemToStockItemChildSellingPrice in stockItemToStockItemChildDto.ItemTemplateToItemTemplateChildSellingPrices)
                    {
                        var stockItemChildSellingPrice = new StockItemChildSellingPrice
                        {
                            Id = stockItemToStockItemChildSellingPrice.Guid,
                            Name = stockItemToStockItemChildSellingPrice.Name,
                            Amount = stockItemToStockItemChildSellingPrice.Amount,
                            SellingPriceId = stockItemToStockItemChildSellingPrice.SellingPriceGuid,
                            StockItemRelationId = stockItemToStockItemChildSellingPrice.ItemTemplateToItemTemplateChildGuid
                        };

                        StockItemChildSellingPriceList.Add(stockItemChildSellingPrice);
                    }
                }

                stockItems.Add(stockItem);
            }

            return stockItems;
        }

        /// <summary>
        /// The API's StorageId is matched against each division's PhId. The first match wins, and
        /// when there is no match the result is null.
        /// </summary>
        private Guid? GetWarehouseDivisionId(StockItemDto importedEntityDto)
        {
            Guid? warehouseDivisionId = null;

            if (importedEntityDto.StorageId != null)
            {
                WarehouseDivision warehouseDivision = WarehouseDivisions.FirstOrDefault(
                    i => i.PhId == importedEntityDto.StorageId);

                if (warehouseDivision != null)
                {
                    warehouseDivisionId = warehouseDivision.Id;
                }
            }

            return warehouseDivisionId;
        }

        /// <summary>
        /// Old relations and relation prices are removed first, so the ones collected in this
        /// import replace them rather than adding to them. The count increment can trigger a
        /// progress report. The item's own selling prices are then inserted or updated.
        /// </summary>
        protected override async Task SaveEntity(StockItem entity)
        {
            DeleteCompletItemsAndTheirSellingPrices(entity.Id);

            await base.SaveEntity(entity);

            SavedEntitiesCount++;
            StockItemSellingPriceRepository.InsertOrUpdateAll(entity.SellingPrices);
        }

        /// <summary>
        /// The item is marked as deleted rather than removed, and its child relations and their
        /// prices are deleted.
        /// </summary>
        protected override void DeleteEntity(StockItem entity)
        {
            DeleteEntity(entity.Id);
        }

        private void DeleteEntity(Guid stockItemId)
        {
            ContainerProvider.Resolve<StockItemRepository>().MarkStockItemAsDeleted(stockItemId);
            DeleteCompletItemsAndTheirSellingPrices(stockItemId);
        }

        /// <summary>
        /// Each price carries the parent item's guid as StockItemId, which links it back to that
        /// item when stored.
        /// </summary>
        private List<StockItemSellingPrice> ConvertSellingPrice(StockItemDto stockItemDto)
        {
            return stockItemDto.SellingPrices.Select(sellingPriceDto => new StockItemSellingPrice
            {
                Id = sellingPriceDto.Guid,
                StockItemId = stockItemDto.Guid,
                Name = sellingPriceDto.Name,
                Amount = sellingPriceDto.Amount,
                SellingPriceId = sellingPriceDto.SellingPriceGuid,
            }).ToList();
        }

        /// <summary>
        /// An empty list returns early without calling the repository. Clearing the list afterwards
        /// means a later import on this instance starts empty.
        /// </summary>
        private void SaveStockItemToStockItemChildren()
        {
            if (!StockItemToStockItemChildList.Any())
            {
                return;
            }

            StockItemToStockItemChildRepository.InsertAll(StockItemToStockItemChildList, true);
            StockItemToStockItemChildList.Clear();
        }

        /// <summary>
        /// This works the same way as SaveStockItemToStockItemChildren, applied to the relation
        /// selling prices.
        /// </summary>
        private void SaveStockItemChildSellingPrices()
        {
            if (!StockItemChildSellingPriceList.Any())
            {
                return;
            }

            StockItemChildSellingPriceRepository.InsertAll(StockItemChildSellingPriceList, true);
            StockItemChildSellingPriceList.Clear();
        }

        /// <summary>
        /// This runs after every item has been saved, so the stored setting reflects the imported
        /// stock.
        /// </summary>
        private void SetIsWeightEanUsed()
        {
            SettingsRepository.SetIsWeightEanUsed(StockItemService.GetIsWeightEanUsed());
        }

        /// <summary>
        /// For each guid returned for the parent, the matching child prices are deleted first. The
        /// parent's relations are deleted after that. When the parent has no relations, nothing is
        /// deleted.
        /// </summary>
        private void DeleteCompletItemsAndTheirSellingPrices(Guid stockItemId)
        {
            IEnumerable<GuidHolder> stockItemToStockItemChildren = StockItemToStockItemChildRepository.GetAllStockItemChildren(stockItemId);

            if (stockItemToStockItemChildren.Any())
            {
                foreach (GuidHolder stockItemToStockItemChild in stockItemToStockItemChildren)
                {
                    DeleteStockItemChildSellingPrices(stockItemToStockItemChild.Guid);
                }

                DeleteStockItemToStockItemChildren(stockItemId);
            }
        }

        private void DeleteStockItemToStockItemChildren(Guid stockItemGuid)
        {
            StockItemToStockItemChildRepository.DeleteAll(stockItemGuid);
        }

        private void DeleteStockItemChildSellingPrices(Guid stockItemChildGuid)
        {
            StockItemChildSellingPriceRepository.DeleteAll(stockItemChildGuid);
        }

        /// <summary>
        /// This runs only for non-admin users. Items stored in divisions the current user cannot
        /// access are marked as deleted together with their child data. The ids are copied to a
        /// list before any deletion starts.
        /// </summary>
        private void DeleteInaccessibleStockItems()
        {
            if (MphUserProvider.CurrentUser.IsAdmin is false)
            {
                List<Guid> inaccessibleWarehouseDivisionGuids = ContainerProvider.Resolve<WarehouseDivisionService>().GetIdsOfInaccessibleWarehouseDivisions(MphUserProvider.CurrentUser.UserCompanyRights.WarehouseRights);

                IEnumerable<GuidHolder> stockItemIdsForDeleting = ContainerProvider.Resolve<StockItemRepository>().GetIdsOfStockItemsFromInaccesibleWarehouseDivisions(inaccessibleWarehouseDivisionGuids).ToList();

                foreach (GuidHolder stockItemId in stockItemIdsForDeleting)
                {
                    DeleteEntity(stockItemId.Guid);
                }
            }
        }

        /// <summary>
        /// NewWarehouseRights is set in every case, even when the admin flag returns early. If
        /// there are no pending rights and the user is not an admin, the flag keeps its default of
        /// false. For example, current divisions {A, B} against pending {B, C} give C as new, so
        /// the flag is true; pending {A} gives nothing new, so it is false.
        /// </summary>
        private void DetermineWarehouseRights()
        {
            bool? currentIsAdmin = ApplicationProperty.GetPropertyValue<bool>("MphNewIsAdmin");
            NewWarehouseRights = ApplicationProperty.GetObjectPropertyValue<List<WarehouseRightDto>>("MphNewWarehouseRights");

            if (currentIsAdmin == true)
            {
                AddedRightToWarehouse = true;
                return;
            }

            if (NewWarehouseRights != null)
            {
                List<WarehouseRightDto> currentWarehouseRights = ApplicationProperty.GetObjectPropertyValue<List<WarehouseRightDto>>("MphCurrentWarehouseRights");

                if (currentWarehouseRights is null)
                {
                    AddedRightToWarehouse = true;
                    return;
                }

                var currentWarehouseDivisionGuids = currentWarehouseRights.Select(i => i.WarehouseDivisionGuid).Distinct().ToList();

                // Guids are de-duplicated on both sides, so several rights for one division count
                // as one division.
                EnumerableChanges<Guid> warehouseDivisionGuidChanges = NewWarehouseRights.Select(i => i.WarehouseDivisionGuid).Distinct().ToList().DetermineChangesFrom(currentWarehouseDivisionGuids, i => i);

                AddedRightToWarehouse = warehouseDivisionGuidChanges.NewItems.Any();
            }
        }

        /// <summary>
        /// Nothing happens when no pending rights exist. Otherwise the pending rights are stored as
        /// current and the pending property is cleared, so the next import compares against them.
        /// </summary>
        private async Task ResetWarehouseRightsAppProperties()
        {
            if (NewWarehouseRights != null)
            {
                await ApplicationProperty.SavePropertyValueAsync("MphCurrentWarehouseRights", JsonConvert.SerializeObject(NewWarehouseRights));
                await ApplicationProperty.SavePropertyValueAsync("MphNewWarehouseRights", null);
            }
        }
    }
}
