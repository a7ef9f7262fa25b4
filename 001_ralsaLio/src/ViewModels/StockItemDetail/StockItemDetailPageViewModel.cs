/*
 * Shows the detail of one stock item. OnNavigatedTo loads the item with its tied and child links
 * and builds three grids: selling prices, tied items and child items. It then fills each grid
 * row's reserved quantity from delayed documents and picks a selling price, either from the
 * navigation parameter or from SellingPriceService. Setting SelectedSellingPriceId starts
 * background re-pricing of the tied and child rows and copies the matching selling-price amount
 * into StockItemChildrenTotalPrice. The read-only display properties are computed from StockItem
 * on each read and are re-raised whenever StockItem or the selected price changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using Resx = ralsaLio.Resources;

namespace ralsaLio.ViewModels.StockItemDetail
{
    public class StockItemDetailPageViewModel : BindableBase, INavigatedAware, IViewModelWithNavigationService
    {
        /// <summary>
        /// Each new re-pricing run of the tied grid cancels the previous one, so only the latest
        /// selected price is written into the rows.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Works the same way as cancellationTokenSource, but for the child-item grid, so the two
        /// re-pricing runs can be cancelled independently.
        /// </summary>
        private CancellationTokenSource stockItemChildSellingPriceCancellationTokenSource;
        protected readonly StockItemRepository StockItemRepository;
        protected readonly StockItemSellingPriceRepository StockItemSellingPriceRepository;
        protected readonly DelayedDocumentRepository DelayedDocumentRepository;
        protected readonly StockItemToStockItemChildRepository StockItemToStockItemChildRepository;
        private IEnumerable<SellingPricesGridRow> sellingPricesGridRows;
        private IEnumerable<TiedStockItemGridRow> tiedStockItemsGridRows;
        private IEnumerable<StockItemChildGridRow> stockItemChildGridRows;
        private StockItem stockItem;
        private Guid selectedSellingPriceId;
        /// <summary>
        /// Holds the selected selling price's amount for this item, taken from the selling-price
        /// grid rather than summed from the child rows.
        /// </summary>
        private decimal stockItemChildrenTotalPrice;
        private string warehouseDivisionsText;
        private string warehouseCategoriesText;

        public INavigationService NavigationService { get; }

        public IEnumerable<SellingPrice> SellingPrices { get; set; }

        /// <summary>
        /// This is a deferred LINQ query, so the FilterValid check runs again on each enumeration
        /// against the SellingPrices sequence.
        /// </summary>
        public IEnumerable<SellingPrice> ValidSellingPrices { get; set; }

        public IEnumerable<SellingPricesGridRow> SellingPricesGridRowList
        {
            get => sellingPricesGridRows;
            // Also raises IsSellingPricesGridVisible, because that flag depends only on this list.
            set
            {
                sellingPricesGridRows = value;
                RaisePropertyChanged(nameof(SellingPricesGridRowList));
                RaisePropertyChanged(nameof(IsSellingPricesGridVisible));
            }
        }

        public IEnumerable<TiedStockItemGridRow> TiedStockItemsGridRows
        {
            get => tiedStockItemsGridRows;
            set
            {
                tiedStockItemsGridRows = value;
                RaisePropertyChanged(nameof(TiedStockItemsGridRows));
            }
        }

        public IEnumerable<StockItemChildGridRow> StockItemChildGridRows
        {
            get => stockItemChildGridRows;
            set
            {
                stockItemChildGridRows = value;
                RaisePropertyChanged(nameof(StockItemChildGridRows));
            }
        }

        public StockItem StockItem
        {
            get => stockItem;
            // Notifies every computed property that reads StockItem, because none of them store
            // their own value. A new derived property must be added to this list or the view will
            // show stale data.
            set
            {
                if (stockItem != value)
                {
                    stockItem = value;
                    RaisePropertyChanged(nameof(StockItem));
                    RaisePropertyChanged(nameof(StockItemType));
                    RaisePropertyChanged(nameof(VatRateType));
                    RaisePropertyChanged(nameof(PriceWithVat));
                    RaisePropertyChanged(nameof(IsTiedStockItemGridVisible));
                    RaisePropertyChanged(nameof(IsStockItemChildrenGridVisible));
                    RaisePropertyChanged(nameof(AvailableQuantity));
                    RaisePropertyChanged(nameof(AvailableQuantityText));
                    RaisePropertyChanged(nameof(QuantityOfDelayedStockItem));
                    RaisePropertyChanged(nameof(IsNotTextStockItemType));
                    RaisePropertyChanged(nameof(IsNotTextOrCompletOrSuiteStockItemType));
                    RaisePropertyChanged(nameof(IsEetItemVisible));
                    RaisePropertyChanged(nameof(RegistrationNumberText));
                }
            }
        }

        /// <summary>
        /// Queries the repository on every read, so each binding refresh of this property, or of
        /// AvailableQuantity for non-complet items, hits the database again.
        /// </summary>
        public decimal QuantityOfDelayedStockItem => StockItem == null ? 0 : DelayedDocumentRepository.GetDelayedDocumentItemsQuantity(StockItem.Id);

        public decimal? AvailableQuantity
        {
            get
            {
                if (StockItem != null)
                {
                    // For Complet and Suite items, the quantity comes from the child items'
                    // available quantities under the currently selected selling price. This is why
                    // the SelectedSellingPriceId setter re-raises this property.
                    if (StockItem.Type == (int)Constants.StockItemType.Complet || StockItem.Type == (int)Constants.StockItemType.Suite)
                    {
                        // If no selling price matches selectedSellingPriceId, for example while it
                        // is still Guid.Empty, null is passed on to the helper.
                        SellingPrice sellingPrice = SellingPrices.FirstOrDefault(s => s.Id == selectedSellingPriceId);
                        return StockItemsQuantityHelper.GetAvailableQuantityOfCompletOrSuite(StockItemsQuantityHelper.GetChildStockItemsAvailableQuantities(StockItem.Id, null, sellingPrice), 0);
                    }

                    // For any other type, the helper gets the item and its delayed-document
                    // quantity.
                    return StockItemsQuantityHelper.GetAvailableQuantity(StockItem, QuantityOfDelayedStockItem, 0);
                }

                // A null result means no item is loaded; AvailableQuantityText turns it into an
                // empty string.
                return null;
            }
        }

        public string AvailableQuantityText
        {
            get
            {
                decimal? availableQuantity = AvailableQuantity;
                if (!availableQuantity.HasValue)
                {
                    return string.Empty;
                }

                return availableQuantity.Value.ToCzString(4, 2, false);
            }
        }

        /// <summary>
        /// Looks up the display name of the item's numeric type in the stock item type list; an
        /// unknown type or a missing item gives an empty string.
        /// </summary>
        public string StockItemType => StockItem != null
            ? Lists.StockItemTypes().FirstOrDefault(i => StockItem.Type == (int)i.Id) is ComboListItem stockItemType ? stockItemType.Value : string.Empty
            : string.Empty;

        public string VatRateType
        {
            get
            {
                if (StockItem != null)
                {
                    ComboListItem vatRate = Lists.VatRates().FirstOrDefault(i => StockItem.VatRate == (int)i.Id);
                    if (vatRate != null)
                    {
                        // For Complet and Suite items, the rate whose Id is 0 is shown as empty
                        // instead of its list text.
                        if ((int)vatRate.Id == 0
                            && StockItem.Type.In((int)Constants.StockItemType.Complet, (int)Constants.StockItemType.Suite))
                        {
                            return string.Empty;
                        }

                        return vatRate.Value;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Adds the stored VAT amount to the price, so both fields must already be in the same
        /// currency; without an item the value is 0.
        /// </summary>
        public decimal PriceWithVat => StockItem != null ? StockItem.Price + StockItem.Vat : 0;

        public bool IsSellingPricesGridVisible => SellingPricesGridRowList != null && SellingPricesGridRowList.Any();

        /// <summary>
        /// Counts only ties not flagged IsNotExpedite, the same filter used when the tied grid is
        /// built. The flag therefore agrees with whether the grid has candidate rows.
        /// </summary>
        public bool IsTiedStockItemGridVisible =>
            StockItem?.TiedStockItems != null && StockItem.TiedStockItems.Any(t => !t.IsNotExpedite);

        public bool IsStockItemChildrenGridVisible =>
            StockItem?.StockItemToStockItemChildren != null && StockItem.StockItemToStockItemChildren.Any();

        public bool IsNotTextStockItemType => StockItem != null && StockItem.Type != (int)Constants.StockItemType.Text;

        public bool IsNotTextOrCompletOrSuiteStockItemType =>
            StockItem != null && StockItem.Type != (int)Constants.StockItemType.Text &&
            StockItem.Type != (int)Constants.StockItemType.Complet &&
            StockItem.Type != (int)Constants.StockItemType.Suite;

        public Guid SelectedSellingPriceId
        {
            get => selectedSellingPriceId;
            set
            {
                // Assigning the value it already holds does nothing. If the value picked on
                // navigation equals the default Guid.Empty, no re-pricing or total update runs.
                if (SelectedSellingPriceId != value)
                {
                    selectedSellingPriceId = value;
                    // Neither re-pricing task is awaited. The setter returns at once, and the rows
                    // are updated later on the main thread.
                    ActualizeSellingPricesAsync();
                    ActualizeStockItemChildrenSellingPricesAsync();
                    // Runs synchronously and reads SellingPricesGridRowList, so that list must be
                    // built before the first non-default assignment, as OnNavigatedTo does.
                    ActualizeStockItemChildrenTotalPrice();
                    RaisePropertyChanged(nameof(SelectedSellingPriceId));
                    RaisePropertyChanged(nameof(AvailableQuantity));
                    RaisePropertyChanged(nameof(AvailableQuantityText));
                }
            }
        }

        public decimal StockItemChildrenTotalPrice
        {
            get => stockItemChildrenTotalPrice;
            set
            {
                if (StockItemChildrenTotalPrice != value)
                {
                    stockItemChildrenTotalPrice = value;
                    RaisePropertyChanged(nameof(StockItemChildrenTotalPrice));
                }
            }
        }

        /// <summary>
        /// Resolved from the container in OnNavigatedTo, not injected. The re-pricing tasks use it,
        /// so it must be set before SelectedSellingPriceId changes.
        /// </summary>
        private SellingPriceService SellingPriceService { get; set; }

        /// <summary>
        /// The EET type is compared as an integer; any non-zero value shows the EET section.
        /// </summary>
        public bool IsEetItemVisible => StockItem != null && (int)StockItem.EetItemType != 0;

        public string RegistrationNumberText
        {
            get
            {
                if (StockItem != null)
                {
                    // Serial number takes precedence: an item with both a serial number and a
                    // batch shows the serial-number label.
                    return  StockItem.HasSerialNumber ? Resx.Strings.SerialNumber : StockItem.HasBatch ? Resx.Strings.Batch : Resx.Strings.WithoutRegistrationNumber;
                }

                return Resx.Strings.WithoutRegistrationNumber;
            }
        }

        public string WarehouseDivisionsText
        {
            get => warehouseDivisionsText;
            set
            {
                // Skipping equal values avoids raising change notifications when the same text is
                // loaded again.
                if (warehouseDivisionsText == value)
                    return;

                warehouseDivisionsText = value;
                RaisePropertyChanged(nameof(WarehouseDivisionsText));
            }
        }

        public string WarehouseCategoriesText
        {
            get => warehouseCategoriesText;
            set
            {
                if (warehouseCategoriesText == value)
                    return;

                warehouseCategoriesText = value;
                RaisePropertyChanged(nameof(WarehouseCategoriesText));
            }
        }

        public StockItemDetailPageViewModel(INavigationService navigationService, StockItemRepository stockItemRepository, SellingPriceRepository sellingPriceRepository, StockItemSellingPriceRepository stockItemSellingPriceRepository, DelayedDocumentRepository delayedDocumentRepository, StockItemToStockItemChildRepository stockItemToStockItemChildRepository)
        {
            NavigationService = navigationService;
            StockItemRepository = stockItemRepository;
            StockItemSellingPriceRepository = stockItemSellingPriceRepository;
            DelayedDocumentRepository = delayedDocumentRepository;
            StockItemToStockItemChildRepository = stockItemToStockItemChildRepository;
            // The selling price list is loaded once, when the view model is created, and is shared
            // by all grids and lookups on this page.
            SellingPrices = sellingPriceRepository.GetInCzCurrencyOrdered();
            ValidSellingPrices = SellingPrices.Where(i => sellingPriceRepository.FilterValid(i));
        }

        /// <summary>
        /// Builds one row per selling price in SellingPrices, in that order. If the item has no
        /// selling prices of its own, the list stays empty and the grid is hidden.
        /// </summary>
        private IEnumerable<SellingPricesGridRow> CreateSellingPricesGridRowList()
        {
            var gridRowList = new List<SellingPricesGridRow>();

            List<ComboListItem> priceTypes = ralsaLio.Utils.Lists.UnitPriceTypes();
            List<StockItemSellingPrice> stockItemSellingPrices = StockItemSellingPriceRepository.GetSellingPricesForStockItem(StockItem.Id);
            if (stockItemSellingPrices.Any())
            {
                foreach (SellingPrice sellingPrice in SellingPrices)
                {
                    // Matches the VAT-inclusion flag against the boolean Id of the unit price type
                    // list to get the label; with no match, the label is an empty string.
                    ComboListItem priceType = priceTypes.FirstOrDefault(i => sellingPrice.IsVatIncluded == (bool)i.Id);
                    string value = GetValidFromTo(sellingPrice);
                    // A selling price with no amount for this item still gets a row, with price 0.
                    decimal amount = GetAmount(sellingPrice, stockItemSellingPrices);
                    gridRowList.Add(new SellingPricesGridRow
                    {
                        Id = sellingPrice.Id,
                        Name = sellingPrice.Code,
                        Price = amount,
                        ValidFromTo = value,
                        IsWithVat = priceType?.Value ?? string.Empty
                    });
                }
            }

            return gridRowList;
        }

        /// <summary>
        /// Formats the validity as "dd.MM.yyyy - dd.MM.yyyy" when both ends are set. Only an end
        /// date gets the prefix "do ", only a start date gets "od ", and neither gives an empty
        /// string.
        /// </summary>
        private string GetValidFromTo(SellingPrice sellingPrice)
        {
            if (sellingPrice.ValidFrom != null && sellingPrice.ValidTo != null)
            {
                return sellingPrice.ValidFrom.Value.ToString("dd.MM.yyyy") + " - " + sellingPrice.ValidTo.Value.ToString("dd.MM.yyyy");
            }

            if (sellingPrice.ValidTo != null)
            {
                return "do " + sellingPrice.ValidTo.Value.ToString("dd.MM.yyyy");
            }

            if (sellingPrice.ValidFrom != null)
            {
                return "od " + sellingPrice.ValidFrom.Value.ToString("dd.MM.yyyy");
            }

            return string.Empty;
        }

        /// <summary>
        /// Takes the first item price tied to this selling price; a missing entry gives 0.
        /// </summary>
        private decimal GetAmount(SellingPrice sellingPrice, IEnumerable<StockItemSellingPrice> stockItemSellingPrices)
        {
            StockItemSellingPrice stockItemSellingPrice = stockItemSellingPrices.FirstOrDefault(i => i.SellingPriceId == sellingPrice.Id);
            return stockItemSellingPrice?.Amount ?? 0;
        }

        /// <summary>
        /// Row Id is the tie record's Id, not the tied item's Id. ActualizeSellingPricesAsync looks
        /// up new prices by this Id, while StockItemGuid is used for the reserved-quantity lookup.
        /// </summary>
        private IEnumerable<TiedStockItemGridRow> CreateTiedStockItemsGridRowList(List<StockItem> tiedStockItems)
        {
            var gridRowList = new List<TiedStockItemGridRow>();
            foreach (TiedStockItem tiedStockItem in StockItem.TiedStockItems.Where(t => !t.IsNotExpedite))
            {
                StockItem item = tiedStockItems.FirstOrDefault(s => s.Id == tiedStockItem.TiedStockItemId);
                // A tie whose item was not loaded is logged and skipped, so the grid can have
                // fewer rows than the item has ties.
                if (item == null)
                {
                    ExceptionService.LogException(new Exception("Nebyla nalezena zásoba podle guidu svázané zásoby."));
                }
                else
                {
                    var row = new TiedStockItemGridRow
                    {
                        Id = tiedStockItem.Id,
                        StockItemGuid = item.Id,
                        Name = item.Name,
                        UnitOfMeasurement = item.UnitOfMeasurement,
                        QuantityDeliverFromWarehouse = tiedStockItem.Quantity,
                        Quantity = item.Quantity,
                        Price = item.Price,
                        Type = item.Type,
                        PhReservedQuantity = item.PhReservedQuantity,
                        ReclamationQuantity = item.ReclamationQuantity,
                        ServicedQuantity = item.ServicedQuantity
                    };

                    gridRowList.Add(row);
                }
            }

            return gridRowList;
        }

        /// <summary>
        /// Built the same way as the tied grid, but over all child links with no expedite filter.
        /// Row Id is the link Id and StockItemGuid is the child item's Id.
        /// </summary>
        private IEnumerable<StockItemChildGridRow> CreateStockItemChildrenGridRowList(List<StockItem> stockItemChildren)
        {
            var gridRowList = new List<StockItemChildGridRow>();
            foreach (StockItemToStockItemChild stockItemToStockItemChild in StockItem.StockItemToStockItemChildren)
            {
                StockItem item = stockItemChildren.FirstOrDefault(s => s.Id == stockItemToStockItemChild.StockItemChildId);
                if (item == null)
                {
                    ExceptionService.LogException(new Exception("Nebyla nalezena zásoba podle guidu subzásoby."));
                }
                else
                {
                    var row = new StockItemChildGridRow
                    {
                        Id = stockItemToStockItemChild.Id,
                        StockItemGuid = item.Id,
                        Name = item.Name,
                        UnitOfMeasurement = item.UnitOfMeasurement,
                        QuantityDeliverFromWarehouse = stockItemToStockItemChild.Quantity,
                        Quantity = item.Quantity,
                        Price = item.Price,
                        Type = item.Type,
                        PhReservedQuantity = item.PhReservedQuantity,
                        ReclamationQuantity = item.ReclamationQuantity,
                        ServicedQuantity = item.ServicedQuantity
                    };

                    gridRowList.Add(row);
                }
            }

            return gridRowList;
        }

        /// <summary>
        /// Fills ReservedQuantity on the rows already built, so it must run after both grids are
        /// created.
        /// </summary>
        private void SetChildrenAndTiedAvailableQuantities()
        {
            // When both grids are empty, this returns before the delayed-document query runs.
            if ((StockItemChildGridRows == null || !StockItemChildGridRows.Any()) && (TiedStockItemsGridRows == null || !TiedStockItemsGridRows.Any()))
            {
                return;
            }

            // One query returns the delayed quantity of every item, and each row then looks up its
            // own item.
            Dictionary<Guid, decimal> stockItemIdsWithQuantity = DelayedDocumentRepository.GetAllDelayedDocumentItemsQuantities();
            if (StockItemChildGridRows != null)
            {
                foreach (StockItemChildGridRow row in StockItemChildGridRows)
                {
                    // TryGetValue leaves the out value at 0 when the item has no delayed
                    // documents, so such rows show 0 reserved.
                    stockItemIdsWithQuantity.TryGetValue(row.StockItemGuid, out decimal quantityOfDelayedStockItem);
                    row.ReservedQuantity = quantityOfDelayedStockItem;
                }
            }

            if (TiedStockItemsGridRows != null)
            {
                foreach (TiedStockItemGridRow row in TiedStockItemsGridRows)
                {
                    stockItemIdsWithQuantity.TryGetValue(row.StockItemGuid, out decimal quantityOfDelayedStockItem);
                    row.ReservedQuantity = quantityOfDelayedStockItem;
                }
            }
        }

        /// <summary>
        /// Fetches new prices for the tied rows under the selected selling price on a worker
        /// thread, then writes them on the UI thread.
        /// </summary>
        private Task ActualizeSellingPricesAsync()
        {
            // Cancelling the previous run means a quick change of selection does not let an older
            // result overwrite a newer one.
            cancellationTokenSource?.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = cancellationTokenSource.Token;
            return Task.Run(() =>
            {
                // The check runs on the worker thread, so reading the rows here relies on
                // TiedStockItemsGridRows already being set.
                if (TiedStockItemsGridRows == null || !TiedStockItemsGridRows.Any())
                {
                    return;
                }

                Dictionary<Guid, decimal> newSellingPrices = SellingPriceService.GetTiedStockItemSellingPrices(SelectedSellingPriceId);
                // Checked after the service call, because that call is the slow part. A run
                // cancelled while it was waiting discards its result here.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Row prices feed bound grid cells, so they are changed on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (TiedStockItemGridRow existingRow in TiedStockItemsGridRows)
                    {
                        // The price dictionary is keyed by tie record Id. Rows without an entry
                        // keep their previous price.
                        if (newSellingPrices.TryGetValue(existingRow.Id, out decimal newPrice))
                        {
                            existingRow.Price = newPrice;
                        }
                    }
                });
            }, token);
        }

        /// <summary>
        /// Works the same way as ActualizeSellingPricesAsync, but for the child rows, with its own
        /// cancellation source and the child-price query of SellingPriceService.
        /// </summary>
        private Task ActualizeStockItemChildrenSellingPricesAsync()
        {
            stockItemChildSellingPriceCancellationTokenSource?.Cancel();
            stockItemChildSellingPriceCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = stockItemChildSellingPriceCancellationTokenSource.Token;
            return Task.Run(() =>
            {
                if (StockItemChildGridRows == null || !StockItemChildGridRows.Any())
                {
                    return;
                }

                Dictionary<Guid, decimal> newSellingPrices = SellingPriceService.GetStockItemChildSellingPrices(SelectedSellingPriceId);
                if (token.IsCancellationRequested)
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (StockItemChildGridRow existingRow in StockItemChildGridRows)
                    {
                        if (newSellingPrices.TryGetValue(existingRow.Id, out decimal newPrice))
                        {
                            existingRow.Price = newPrice;
                        }
                    }
                });
            }, token);
        }

        /// <summary>
        /// Copies the selected selling price's amount for this item into the total. Example: if the
        /// selected price's grid row has Price 120, the total becomes 120.
        /// </summary>
        private void ActualizeStockItemChildrenTotalPrice()
        {
            SellingPricesGridRow sellingPriceRow = SellingPricesGridRowList.FirstOrDefault(sp => sp.Id == SelectedSellingPriceId);
            // When no row matches, for example when the grid is empty because the item has no own
            // prices, the previous total is kept.
            if (sellingPriceRow != null)
            {
                StockItemChildrenTotalPrice = sellingPriceRow.Price;
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        /// <summary>
        /// Runs as async void, so the awaited text loads finish after the method returns to Prism,
        /// and any exception there is not seen by the caller.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The "StockItem" parameter must be a boxed Guid; a missing key or another type makes
            // this line throw.
            var stockItemId = (Guid)parameters[nameof(StockItem)];
            StockItem = StockItemRepository.GetWithTiedAndChildItems(stockItemId, DeletedRecord.Without);
            // Built right after StockItem is set, because CreateSellingPricesGridRowList reads
            // StockItem.Id.
            SellingPricesGridRowList = CreateSellingPricesGridRowList();

            // Uses the same non-expedite filter as CreateTiedStockItemsGridRowList, so only items
            // that can become rows are loaded.
            IEnumerable<Guid> tiedStockItemIds = StockItem.TiedStockItems.Where(t => !t.IsNotExpedite).Select(t => t.TiedStockItemId);
            var tiedStockItems = StockItemRepository.GetStockItems(tiedStockItemIds).ToList();
            TiedStockItemsGridRows = CreateTiedStockItemsGridRowList(tiedStockItems);

            IEnumerable<Guid> childItemIds = StockItem.StockItemToStockItemChildren.Select(t => t.StockItemChildId);
            var childStockItems = StockItemRepository.GetStockItems(childItemIds).ToList();
            StockItemChildGridRows = CreateStockItemChildrenGridRowList(childStockItems);

            // Needs both grids to exist, and runs before the selling price is chosen.
            SetChildrenAndTiedAvailableQuantities();

            // Must be resolved before SelectedSellingPriceId is assigned below, because the setter
            // starts tasks that call this service.
            SellingPriceService = ContainerProvider.Resolve<SellingPriceService>();

            bool isSellingPriceIdSet = false;
            // An explicit "SellingPriceId" parameter wins only when it holds a Guid; any other
            // value falls through to the service's default.
            if (parameters.ContainsKey("SellingPriceId"))
            {
                object parameterSelectedSellingPriceId = parameters["SellingPriceId"];
                if (parameterSelectedSellingPriceId is Guid)
                {
                    SelectedSellingPriceId = (Guid)parameterSelectedSellingPriceId;
                    isSellingPriceIdSet = true;
                }
            }

            if (!isSellingPriceIdSet)
            {
                SelectedSellingPriceId = SellingPriceService.GetSelectedSellingPriceId();
            }

            // The two text loads run one after the other. Each property updates the view as soon
            // as its own await completes.
            WarehouseDivisionsText = await ContainerProvider.Resolve<WarehouseDivisionService>().GetWarehouseDivisionsOfStockItemAsTextAsync(stockItemId);
            WarehouseCategoriesText = await ContainerProvider.Resolve<WarehouseCategoryService>().GetWarehouseCategoriesOfStockItemAsTextAsync(stockItemId);
        }
    }
}
