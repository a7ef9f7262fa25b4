/*
 * Loads stock items with their prices and quantities and serves stock item lists for tiles and the
 * grid. Single-item and tied-item lookups zero the VAT rate when the company captured at
 * construction does not pay VAT. A missing selling price falls back to the default selling price
 * of the current sync type. List and search calls run on the thread pool through ExecuteAsync.
 */
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.QueryParams;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services.DefaultSellingPrice;
using ralsaLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public class StockItemService : GridServiceBase<StockItemSimple, ICompanyDatabase, StockItemSimpleLoadQueryParams>
    {
        protected SellingPriceRepository SellingPriceRepository { get; }
        protected StockItemRepository StockItemRepository { get; }
        protected StockItemSellingPriceRepository StockItemSellingPriceRepository { get; }
        protected TiedStockItemSellingPriceRepository TiedStockItemSellingPriceRepository { get; }
        protected StockItemToStockItemChildRepository StockItemToStockItemChildRepository { get; }
        protected StockItemChildSellingPriceRepository StockItemChildSellingPriceRepository { get; }
        protected DelayedDocumentRepository DelayedDocumentRepository { get; }
        /// <summary>
        /// Captured from the active company at construction, so later changes of the active company
        /// are not seen by GetStockItem or GetTiedStockItemsWithSellingPrice.
        /// </summary>
        public Company Company { get; set; }

        public StockItemService()
        {
            SellingPriceRepository = new SellingPriceRepository();
            StockItemRepository = new StockItemRepository();
            StockItemSellingPriceRepository = new StockItemSellingPriceRepository();
            TiedStockItemSellingPriceRepository = new TiedStockItemSellingPriceRepository();
            StockItemToStockItemChildRepository = new StockItemToStockItemChildRepository();
            StockItemChildSellingPriceRepository = new StockItemChildSellingPriceRepository();
            DelayedDocumentRepository = new DelayedDocumentRepository();
            Company = CompanyCacheProvider.ActiveCompany;
        }

        /// <summary>
        /// A null id yields null. Otherwise the item is loaded without deleted records, its
        /// quantity and VAT are adjusted, and it is priced from the given or default selling price.
        /// </summary>
        public StockItem GetStockItem(Guid? stockItemId, SellingPrice sellingPrice, bool dbQuantity, CancellationToken token = default)
        {
            if (!stockItemId.HasValue)
            {
                return null;
            }

            token.ThrowIfCancellationRequested();

            var stockItem = StockItemRepository.Get(stockItemId.Value, DeletedRecord.Without);

            if (!dbQuantity)
            {
                // When the stored quantity is not wanted, the item starts with a quantity of 1.
                stockItem.Quantity = 1;
            }

            if (Company.PayerType == PayerType.NonVatPayer)
            {
                stockItem.VatRate = 0;
            }

            SetStockItemSellingPrice(stockItem, sellingPrice, token);

            return stockItem;
        }

        /// <summary>
        /// The token goes both to the repository search and to ExecuteAsync, so cancellation can
        /// stop the work before it starts and during the search.
        /// </summary>
        public Task<IEnumerable<StockItemSimple>> SearchStockItemsAsync(StockItemSimpleSearchQueryParams queryParams, CancellationToken token = default)
        {
            return ExecuteAsync(() => StockItemRepository.SearchStockItems(queryParams, token), token);
        }


        public Task<int> GetUsableStockItemsCountAsync(CancellationToken token = default)
        {
            return ExecuteAsync(() => StockItemRepository.GetUsableStockItemsCount(), token);
        }

        public Task<IEnumerable<StockItemSimple>> GetStockItemsAsync(StockItemSimpleLoadQueryParams queryParams, CancellationToken token = default)
        {
            return ExecuteAsync(() => GetStockItems(queryParams), token);
        }

        /// <summary>
        /// The tile list and the grid list differ only in the repository query; both first fill in
        /// the default selling price.
        /// </summary>
        private IEnumerable<StockItemSimple> GetStockItems(StockItemSimpleLoadQueryParams queryParams)
        {
            SetDefaultSellingPriceToQueryParamsIfNull(queryParams);
            return StockItemRepository.GetStockItemSimplesForTiles(queryParams);
        }

        private IEnumerable<StockItemSimple> GetStockItemsForGrid(StockItemSimpleLoadQueryParams queryParams)
        {
            SetDefaultSellingPriceToQueryParamsIfNull(queryParams);
            return StockItemRepository.GetStockItemSimplesForGrid(queryParams);
        }
        /// <summary>
        /// This changes the caller's query params object. If there is no default selling price,
        /// SellingPriceGuid stays null.
        /// </summary>
        private void SetDefaultSellingPriceToQueryParamsIfNull(StockItemSimpleLoadQueryParams queryParams)
        {
            if (queryParams.SellingPriceGuid == null)
            {
                var sellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(CompanyCacheProvider.Settings.SyncType).GetDefaultSellingPrice();
                if (sellingPrice != null)
                {
                    queryParams.SellingPriceGuid = sellingPrice.Id;
                }
            }
        }

        public decimal GetStockItemDbQuantity(Guid stockItemId, CancellationToken token)
        {
            // A missing item gives zero instead of null.
            return StockItemRepository.GetWithTiedItems(stockItemId, DeletedRecord.Without, token)?.Quantity ?? decimal.Zero;
        }

        public List<TiedStockItem> GetTiedStockItems(Guid stockItemId, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            return Connection.Table<TiedStockItem>().Where(i => i.StockItemId == stockItemId).ToList();
        }

        public decimal GetStockItemDelayedQuantity(Guid stockItemId, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Adds up the quantities of all delayed document items whose ItemTemplateId is this
            // stock item.
            return Connection.Table<DelayedDocumentItem>().Where(i => i.ItemTemplateId == stockItemId).Sum(i => i.Quantity);
        }

        /// <summary>
        /// If the item has no price row for the chosen selling price, its UnitPrice and
        /// IsVatIncluded stay as loaded from the database.
        /// </summary>
        private void SetStockItemSellingPrice(StockItem stockItem, SellingPrice sellingPrice, CancellationToken token)
        {
            if (stockItem == null)
            {
                return;
            }

            if (sellingPrice == null)
            {
                sellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(CompanyCacheProvider.Settings.SyncType).GetDefaultSellingPrice(token);
            }

            if (sellingPrice != null)
            {
                var stockItemSellingPrice = StockItemSellingPriceRepository.GetStockItemSellingPrice(stockItem.Id, sellingPrice.Id, token);

                if (stockItemSellingPrice != null)
                {
                    stockItem.UnitPrice = stockItemSellingPrice.Amount;
                    stockItem.IsVatIncluded = sellingPrice.IsVatIncluded;
                }
            }
        }

        public List<StockItem> GetChildStockItemsWithSellingPrice(Guid parentItemId, SellingPrice sellingPrice, CancellationToken token = default)
        {
            // This reads the active company directly instead of the Company property.
            bool isVatPayer = CompanyCacheProvider.ActiveCompany.PayerType == PayerType.VatPayer;

            return StockItemRepository.GetChildStockItemsWithSellingPrice(parentItemId, sellingPrice?.Id, isVatPayer, token).ToList();
        }

        public bool GetIsWeightEanUsed()
        {
            // The raw condition is passed through to the repository, which reports whether any
            // item uses a weight EAN.
            return StockItemRepository.Exists("WHERE IsWeightEan = 1");
        }

        public List<StockItem> GetTiedStockItemsWithSellingPrice(Guid parentItemId, SellingPrice sellingPrice, CancellationToken token)
        {
            var stockItems = StockItemRepository.GetTiedStockItemsWithSellingPrice(parentItemId, sellingPrice?.Id, token).ToList();

            // Non-VAT payers see a rate of 0 on every tied item returned.
            if (Company.PayerType == PayerType.NonVatPayer)
            {
                foreach (var stockItem in stockItems)
                {
                    stockItem.VatRate = 0;
                }
            }


            return stockItems;
        }

        protected override IEnumerable<StockItemSimple> LoadGridData(StockItemSimpleLoadQueryParams queryParams)
        {
            return GetStockItemsForGrid(queryParams);
        }

        protected override IEnumerable<StockItemSimple> SearchItems(SearchQueryParamsBase queryParams)
        {
            throw new NotImplementedException();
        }

    }
}
