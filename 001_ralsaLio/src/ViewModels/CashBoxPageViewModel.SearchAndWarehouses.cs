/*
 * Handles the cash box's stock item search, its warehouse tile menus and the upkeep of document
 * items. A change to the search text starts a search after a 2000 ms delay, while a change of
 * search type or selling price searches at once. Each new search cancels the one before it by
 * swapping loadStockItemsCancellationTokenSource. A database search returns pages of results. A
 * single exact EAN, PLU or code hit is checked for availability and added straight to the
 * document; any other result is shown in Search tile mode. Replaced document items are saved as
 * JSON, and after every update the template for the next item is reset.
 */
namespace ralsaLio.ViewModels
{
#region USINGS

    using ralsaLio.AppProperties;
    using ralsaLio.Constants;
    using ralsaLio.Events;
    using ralsaLio.Models;
    using ralsaLio.Models.Documents.SaleVoucher;
    using ralsaLio.Models.QueryParams;
    using ralsaLio.Resources;
    using ralsaLio.Services;
    using ralsaLio.Utils;
    using ralsaLio.ViewModels.BaseViewModels;
    using ralsaLio.ViewModels.Interfaces;
    using Newtonsoft.Json;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using static Velsara.Common.Extensions.CommonExtensions;
    using static Velsara.Common.Extensions.StringExtensions;
    using static ralsaLio.Utils.StockItemsQuantityHelper;

#endregion

    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        /// <summary>
        /// Builds the template for the next manual item. Its name is the SaleVoucherItemText prefix
        /// plus ItemCounter, and its VAT rate falls back to 1 when no rate has been used yet. The
        /// discount and unit are copied only when a last used value exists, so otherwise the
        /// DocumentItem defaults stay in place.
        /// </summary>
        private DocumentItem GetNewDocumentItem()
        {
            DocumentItem documentItem = new DocumentItem { Text = this.GetDocumentItemName(Settings.SaleVoucherItemText, ItemCounter) };

            documentItem.VatRate = LastUsedDocumentItemVatRate ?? 1;
            documentItem.IsVatIncluded = CompanyCacheProvider.ActiveCompany.IsVatIncluded;

            if (this.LastUsedDocumentItemDiscountPercentage.HasValue)
            {
                documentItem.DiscountPercentage = this.LastUsedDocumentItemDiscountPercentage.Value;
            }

            if (!string.IsNullOrEmpty(LastUsedDocumentItemUnitOfMeasurement))
            {
                documentItem.UnitOfMeasurement = LastUsedDocumentItemUnitOfMeasurement;
            }

            return documentItem;
        }

        /// <summary>
        /// Builds the menu around the warehouse that is currently selected.
        /// </summary>
        private IEnumerable<IWarehouse> GetMenuWarehouses()
        {
            return GetMenuWarehouses(SelectedWarehouse);
        }

        /// <summary>
        /// With no candidate, the menu lists the root warehouses plus the children of a single root
        /// that has no stock items. With a candidate, it starts with ParentsOfSelectedWarehouse,
        /// then lists either the candidate and its children, or the candidate's siblings when it
        /// has no children. Example: B under root A with children C and D gives parents, B, C, D.
        /// </summary>
        private IEnumerable<IWarehouse> GetMenuWarehouses(IWarehouse selectedWarehouseCandidate)
        {
            List<IWarehouse> menuWarehouses = new List<IWarehouse>();

            if (selectedWarehouseCandidate == null)
            {
                menuWarehouses.AddRange(Warehouses.Where(c => c.ParentId == null));

                if (SingleRootWarehouseWithoutStockItems != null)
                {
                    menuWarehouses.AddRange(Warehouses.Where(c => c.ParentId == SingleRootWarehouseWithoutStockItems.Id));
                }
            }
            else
            {
                menuWarehouses.AddRange(ParentsOfSelectedWarehouse);

                // These are the candidate's direct children, found by matching ParentId to the
                // candidate's Id.
                var warehouseParents = Warehouses.Where(c => c.ParentId == selectedWarehouseCandidate.Id).ToList();

                if (warehouseParents.Any())
                {
                    menuWarehouses.Add(selectedWarehouseCandidate);
                    menuWarehouses.AddRange(warehouseParents);
                }
                else
                {
                    // A leaf candidate is listed among its siblings, because it shares their
                    // ParentId and so appears in this set too.
                    menuWarehouses.AddRange(Warehouses.Where(c => c.ParentId == selectedWarehouseCandidate.ParentId));
                }
            }

            // The single root without stock items is removed at every level. Because its children
            // were added in the no-candidate case, the user sees its content without an extra
            // tile.
            if (SingleRootWarehouseWithoutStockItems != null)
            {
                menuWarehouses = menuWarehouses.Where(i => i.Id != SingleRootWarehouseWithoutStockItems.Id).ToList();
            }

            return menuWarehouses;
        }

        /// <summary>
        /// Finds the item by Id rather than by reference. When no item has that Id, FirstOrDefault
        /// gives null, IndexOf returns -1 and nothing is replaced. Only a successful replacement
        /// saves the items and shows the description.
        /// </summary>
        private void UpdateDocumentItem(DocumentItem documentItem)
        {
            int index = Document.Items.IndexOf(Document.Items.FirstOrDefault(i => i.Id == documentItem.Id));

            if (index != -1)
            {
                if (Document.Items.ReplaceItemSafely(index, documentItem))
                {
                    SaveDocItemsToAppProperty();
                    DisplayLastUsedDocumentItemDescription(documentItem);
                }
                else
                {
                    // The warning is not awaited, so the template reset below runs straight away.
                    DisplayOutOfRangeReplaceWarningAsync(documentItem.Text);
                }
            }

            // Copies the values into the existing NewDocumentItem instance instead of assigning a
            // new one, so anything bound to that instance sees the reset values.
            NewDocumentItem.Copy(GetNewDocumentItem());
        }

        private void SaveDocItemsToAppProperty()
        {
            // The whole item list is stored as one JSON string under the "DocumentItems" key, so
            // each save replaces the previous snapshot.
            ApplicationProperty.SavePropertyValue("DocumentItems", JsonConvert.SerializeObject(Document.Items), true);
        }

        /// <summary>
        /// Collects all descendants of a division, not including the division itself. Direct
        /// children come first, followed by each child's subtree. Example: A has B and C, and B has
        /// D, which gives B, C, D.
        /// </summary>
        private List<WarehouseDivision> GetChildDivisions(WarehouseDivision warehouseDivision)
        {
            List<WarehouseDivision> childDivisions = this.Divisions.Where(d => d.ParentId == warehouseDivision.Id).ToList();

            List<WarehouseDivision> foundChilds = new List<WarehouseDivision>();

            foreach (WarehouseDivision childDivision in childDivisions)
            {
                foundChilds.AddRange(GetChildDivisions(childDivision));
            }

            childDivisions.AddRange(foundChilds);

            return childDivisions;
        }

        /// <summary>
        /// Both values are set together so that HideSearchResults later returns to the same mode.
        /// </summary>
        private void SetTilesType()
        {
            ActualTilesType = GetSelectedWarehouseType();
            PreviousTilesType = ActualTilesType;
        }

        /// <summary>
        /// Reads the stored tile mode. A missing value or Search falls back to categories, and
        /// categories fall back to divisions when none are loaded. Example: a stored Search value
        /// with an empty Categories list gives WarehouseDivision.
        /// </summary>
        private TilesType GetSelectedWarehouseType()
        {
            int? warehouseTypeIndex = ApplicationProperty.GetPropertyValue<int>("ActualTilesType");

            if (!warehouseTypeIndex.HasValue || warehouseTypeIndex == (int)TilesType.Search)
            {
                warehouseTypeIndex = (int)TilesType.WarehouseCategory;
            }

            if (warehouseTypeIndex == (int)TilesType.WarehouseCategory && (Categories == null || !Categories.Any()))
            {
                warehouseTypeIndex = ((int)TilesType.WarehouseDivision);
            }

            return (TilesType)warehouseTypeIndex.Value;
        }

        /// <summary>
        /// While Search mode is active, the toolbar toggle shows the stored category or division
        /// mode. The divisions flag is always the inverse of the categories flag.
        /// </summary>
        private void SetToolbarRadioButtonIcon()
        {
            var text = ActualTilesType;

            if (ActualTilesType == TilesType.Search)
            {
                text = GetSelectedWarehouseType();
            }

            AreCategoriesSelected = text == TilesType.WarehouseCategory;
            AreDivisionsSelected = !AreCategoriesSelected;
        }

        /// <summary>
        /// Interlocked.Exchange installs a fresh token source and cancels the one it replaced in a
        /// single step, so a search that is still running sees cancellation.
        /// </summary>
        private async Task ApplyAndCancelPreviousFilterForStockItemsAsync(bool isSearchFromScanner = false)
        {
            Interlocked.Exchange(ref loadStockItemsCancellationTokenSource, new CancellationTokenSource())
                       .Cancel();
            await TaskCancellationSupport.ProcessAndIgnoreCancellation(async () =>
            {
                await ApplyFilterForStockItemsAsync(isSearchFromScanner, loadStockItemsCancellationTokenSource.Token);
            });
        }

        /// <summary>
        /// An empty filter returns without touching the shown results. StockItemsToShow is replaced
        /// before results are shown, because ShowSearchResults appends to it. Zero results and
        /// several results both take the list path.
        /// </summary>
        private async Task ApplyFilterForStockItemsAsync(bool isSearchFromScanner, CancellationToken token)
        {
            if (string.IsNullOrEmpty(SearchFilter))
            {
                return;
            }

            var searchResults = await SearchStockItemsFromDatabaseAsync(false, token);
            StockItemsToShow = new CashBoxStockItemCollection();

            if (searchResults.Count == 1)
            {
                await ProcessSingleSearchResult(searchResults.First(), isSearchFromScanner, token);
            }
            else
            {
                ShowSearchResults(searchResults);
            }
        }

        /// <summary>
        /// Loads the full stock item for the selected price. It is added directly only when the
        /// active search type matches the normalized filter exactly on that field. Name, Price and
        /// other search types always end in a single result tile. Example: a PLU search for "12"
        /// against PluString "12" is added.
        /// </summary>
        private async Task ProcessSingleSearchResult(StockItemSimple searchResult, bool isSearchFromScanner, CancellationToken token)
        {
            var fullStockItem = StockItemService.GetStockItem(searchResult.Id, GetSelectedSellingPrice(), false, token);

            if (fullStockItem != null
                && ((SelectedSearchType == SearchType.Ean && IsEanExactMatch(fullStockItem))
                    || (SelectedSearchType == SearchType.Plu && SearchFilter.NormalizeForSearch() == fullStockItem.PluString)
                    || SelectedSearchType == SearchType.Code && SearchFilter.NormalizeForSearch() == fullStockItem.CodeNormalized))
            {
                await ProcessSingleSearchResultWithEanOrPluOrCodeExactMatch(searchResult, fullStockItem, isSearchFromScanner, token);
            }
            else
            {
                ShowSearchResult(searchResult);
            }
        }

        /// <summary>
        /// For a weight EAN with a 13-character filter, the first six characters of the raw filter
        /// followed by "xh" must equal EanNormalized. Every other case compares the normalized
        /// filter.
        /// </summary>
        private bool IsEanExactMatch(StockItem stockItem)
        {
            if (stockItem.IsWeightEan && SearchFilter.Length == 13)
            {
                return SearchFilter.Substring(0, 6) + "xh" == stockItem.EanNormalized;
            }

            return SearchFilter.NormalizeForSearch() == stockItem.EanNormalized;
        }

        /// <summary>
        /// Returns at once while busy. Quantity is the keyboard quantity times the stock item's
        /// quantity. Decimal? multiplication yields null when either factor is null, and a null
        /// result shows the out-of-range dialog.
        /// </summary>
        private async Task ProcessSingleSearchResultWithEanOrPluOrCodeExactMatch(StockItemSimple searchResult, StockItem stockItem, bool isSearchFromScanner, CancellationToken token)
        {
            if (IsBusy)
            {
                return;
            }

            decimal? quantity = this.KeyboardQuantity * GetStockItemQuantity(stockItem);

            if (!quantity.HasValue)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.Warning,
                    Strings.QuantityOutOfRange,
                    Strings.Ok);
                return;
            }

            var checkSiResult = this.CheckStockItemAvailability(stockItem, quantity.Value, token);

            // A failed check may still show the item as a tile, as the check result decides, and
            // always shows its message.
            if (!checkSiResult.IsValid)
            {
                if (checkSiResult.ShowSearchResult)
                {
                    ShowSearchResult(searchResult);
                }

                DisplayTemporaryInfoText(checkSiResult.ErrorMessage, searchResult);

                return;
            }

            // When the add fails, the filter is left in place so the user can still see what was
            // searched.
            if (!await this.AddStockItemToDocument(stockItem, quantity.Value, token)) return;

            // Focus goes back to the search entry only after typed input, not after a scanner
            // search.
            if (!isSearchFromScanner)
            {
                EventSystem.Publish<FocusedToSearchEntryEvent>();
            }

            // Clearing SearchFilter raises a property change that may schedule a delayed search.
            // ApplyFilterForStockItemsAsync returns at once on the empty filter.
            SearchFilter = string.Empty;
            HideSearchResults();
        }

        /// <summary>
        /// Returns validity, whether to show the item tile, and a message. Complet and
        /// SystemService items are checked against their components' limits. Card and Service items
        /// are checked against the available quantity. Any other type passes. Example: 2 available,
        /// adding 3, no reservations and negative stock not allowed in the division gives
        /// NotEnoughStockItemQuantity.
        /// </summary>
        private (bool IsValid, bool ShowSearchResult, string ErrorMessage) CheckStockItemAvailability(StockItem stockItem, decimal addedQuantity, CancellationToken token)
        {
            if (stockItem.Type.In((int)StockItemType.Complet, (int)StockItemType.SystemService))
            {
                var completLimits = GetCompletLimits(GetChildStockItemsAvailableQuantities(stockItem.Id, Document, GetSelectedSellingPrice(), token));

                if (!IsQuantityOfCompletValid(completLimits, addedQuantity, Divisions))
                {
                    return (false, true, Strings.NotEnoughStockItemQuantity);
                }

                if (HasCompletReservedChild(completLimits, addedQuantity))
                {
                    return (false, true, Strings.StockItemIsReserved);
                }

                if (HasCompletServicedChild(completLimits, addedQuantity))
                {
                    return (false, true, Strings.StockItemIsUsedInService);
                }
            }
            else if (stockItem.Type.In((int)StockItemType.Card, (int)StockItemType.Service))
            {
                // Overwrites Quantity with the current database value before the available
                // quantity is derived from it and the document.
                stockItem.Quantity = StockItemService.GetStockItemDbQuantity(stockItem.Id, token);
                var availableQuantity = GetAvailableQuantity(stockItem, Document, token);

                // The reserved and serviced messages appear only when such quantities exist and
                // the available quantity falls short. Otherwise a shortfall is reported by the
                // stock checks below.
                if (stockItem.PhReservedQuantity > 0 && (availableQuantity < addedQuantity))
                {
                    return (false, true, Strings.StockItemIsReserved);
                }

                if (stockItem.ServicedQuantity > 0 && (availableQuantity < addedQuantity))
                {
                    return (false, true, Strings.StockItemIsUsedInService);
                }

                if ((availableQuantity < addedQuantity && availableQuantity > 0) && !GetIsNegativeStockQuantityInWarehouseDivision(stockItem.WarehouseDivisionId))
                {
                    return (false, true, Strings.NotEnoughStockItemQuantity);
                }

                // At zero or less, the tile is shown only when DisplayNegativeStockItems is set. A
                // division that allows negative stock skips both quantity checks.
                if (availableQuantity <= 0 && !GetIsNegativeStockQuantityInWarehouseDivision(stockItem.WarehouseDivisionId))
                {
                    return (false, this.Settings.DisplayNegativeStockItems, Strings.NoAvailableStockItemQuantity);
                }
            }

            return (true, false, null);
        }

        /// <summary>
        /// Cancels the previous delayed-busy request before starting a new one. The finally block
        /// resets the busy and loading state even when the search throws. An empty page sets
        /// noMoreItemsToLoad, which stops further paging.
        /// </summary>
        private async Task<List<StockItemSimple>> SearchStockItemsFromDatabaseAsync(bool requestedByScrolling, CancellationToken token)
        {
            busyActionCancellationTokenSource?.Cancel();
            busyActionCancellationTokenSource = new CancellationTokenSource();

            var searchResults = new List<StockItemSimple>();
            IsLoadingInProgress = true;

            try
            {
                SetIsBusyDelayed(busyActionCancellationTokenSource.Token);

                var query = SetupSearchQueryParams(requestedByScrolling);
                searchResults = GetNewStockItemsFromLoadedStockItems(
                    await StockItemService.SearchStockItemsAsync(query, token));
            }
            finally
            {
                busyActionCancellationTokenSource?.Cancel();
                IsBusy = false;
                // When scrolling, the count adds to what is already shown. Example: 40 shown plus
                // 20 new gives 60.
                CurrentlyLoadedStockItemsCount =
                    requestedByScrolling ? searchResults.Count + StockItemsToShow.Count : searchResults.Count;

                noMoreItemsToLoad = searchResults.Count == 0;

                IsLoadingInProgress = false;
            }

            return searchResults;
        }

        /// <summary>
        /// When scrolling, Skip is the number of items already shown; otherwise the query starts
        /// from 0. Each search type fills one field, while the default case fills every field and
        /// sets FilterByAll. Price uses the price normalization instead of the text one.
        /// </summary>
        private StockItemSimpleSearchQueryParams SetupSearchQueryParams(bool requestedByScrolling)
        {
            var normalizedSearch = SearchFilter.NormalizeForSearch();

            var query = new StockItemSimpleSearchQueryParams
            {
                SellingPriceGuid = SelectedSellingPriceId,
                Skip = requestedByScrolling ? StockItemsToShow.Count : 0,
                Take = ItemsToLoadCount,
            };

            switch (this.SelectedSearchType)
            {
                case SearchType.Ean:
                    query.EanNormalized = normalizedSearch;
                    break;
                case SearchType.Plu:
                    query.PluString = normalizedSearch;
                    break;
                case SearchType.Code:
                    query.CodeNormalized = normalizedSearch;
                    break;
                case SearchType.Name:
                    query.NameNormalized = normalizedSearch;
                    break;
                case SearchType.Price:
                    query.UnitPrice = SearchFilter.NormalizeForSearchPrice();
                    break;
                default:
                    query.FilterByAll = true;
                    query.NameNormalized = normalizedSearch;
                    query.CodeNormalized = normalizedSearch;
                    query.PluString = normalizedSearch;
                    query.EanNormalized = normalizedSearch;
                    query.UnitPrice = SearchFilter.NormalizeForSearchPrice();
                    break;
            }

            return query;
        }

        /// <summary>
        /// Appends the next page only when it contains items.
        /// </summary>
        private async Task SearchItemsByScrolling(CancellationToken token)
        {
            var filteredStockItems = await SearchStockItemsFromDatabaseAsync(true, token);

            if (filteredStockItems.Count > 0)
            {
                await AddLoadedStockItemsToStockItemsToShowCollection(filteredStockItems, token);
            }
        }

        private void ShowSearchResult(StockItemSimple searchResult)
        {
            ShowSearchResults(new List<StockItemSimple> { searchResult });
        }

        /// <summary>
        /// Switches to Search mode: it clears the selected warehouse, hides the keyboard and shows
        /// a message when there are no results. The camera scanner is hidden for more than one
        /// result and never switched on here. Results are appended, so callers replace
        /// StockItemsToShow first when they need a fresh list.
        /// </summary>
        private void ShowSearchResults(List<StockItemSimple> searchResults)
        {
            SelectedWarehouse = null;
            FilteredStockItems = searchResults;
            ActualTilesType = TilesType.Search;
            IsKeyboardVisible = false;

            int count = searchResults.Count;

            if (count == 0)
            {
                DisplayTemporaryInfoText(Strings.StockItemNotFound);
            }

            IsCameraScannerVisible = IsCameraScannerVisible && !(count > 1);
            StockItemsToShow.AddRange(searchResults);
        }

        /// <summary>
        /// Returns to the mode saved in PreviousTilesType. Any value other than WarehouseDivision
        /// leads to categories.
        /// </summary>
        private void HideSearchResults()
        {
            if (PreviousTilesType == TilesType.WarehouseDivision)
            {
                ExecuteShowWarehouseDivision();
            }
            else
            {
                ExecuteShowWarehouseCategory();
            }
        }

        /// <summary>
        /// Debounces typing. Each change cancels the pending search and starts a new 2000 ms delay.
        /// The search runs on the current synchronization context only if the delay finishes
        /// without being cancelled. Example: typing "abc" quickly searches once, 2000 ms after the
        /// last key.
        /// </summary>
        private void RunSearchingTaskInParallel()
        {
            if (!CanStartSearchingAutomatically)
            {
                return;
            }

            Interlocked.Exchange(ref loadStockItemsCancellationTokenSource, new CancellationTokenSource())
                       .Cancel();

            var token = loadStockItemsCancellationTokenSource.Token;

            Task.Delay(2000, token).ContinueWith(
                _ => ApplyFilterForStockItemsAsync(false, token),
                token,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Compares by Id and position, so the same warehouses in a different order are not equal.
        /// Two nulls count as equal, and a single null does not.
        /// </summary>
        private bool AreWarehouseCollectionsEqual(IReadOnlyCollection<IWarehouse> warehouses1, IReadOnlyCollection<IWarehouse> warehouses2)
        {
            if (warehouses1 == null && warehouses2 == null)
            {
                return true;
            }

            if (warehouses1 == null || warehouses2 == null)
            {
                return false;
            }

            if (warehouses1.Count != warehouses2.Count)
            {
                return false;
            }

            for (int i = 0; i < warehouses1.Count; i++)
            {
                if (!warehouses1.ElementAt(i).Id.Equals(warehouses2.ElementAt(i).Id))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the only root category when no stock item is linked to it. It returns null for
        /// null inputs, for zero or several roots, or when the root has links.
        /// </summary>
        private IWarehouse GetSingleRootCategoryWithoutStockItems(List<WarehouseCategory> categories, List<StockItemToWarehouseCategory> stockItemToWarehouseCategories)
        {
            if (categories == null || stockItemToWarehouseCategories == null)
            {
                return null;
            }

            var rootCategories = categories.Where(c => c.ParentId == null).ToList();

            if (rootCategories.Count != 1)
            {
                return null;
            }

            if (stockItemToWarehouseCategories.Count(i => i.WarehouseCategoryId == rootCategories[0].Id) == 0)
            {
                return rootCategories[0];
            }

            return null;
        }

        /// <summary>
        /// Uses the loaded StockItemsToShow, not the database, to decide whether the single root
        /// division is empty. An empty collection returns null at once. A null collection also ends
        /// in null, because a null count never equals 0.
        /// </summary>
        private IWarehouse GetSingleRootDivisionWithoutStockItems(List<WarehouseDivision> warehouseDivisions)
        {
            if (warehouseDivisions == null || StockItemsToShow?.Count == 0)
            {
                return null;
            }

            var rootDivisions = warehouseDivisions.Where(d => d.ParentId == null).ToList();

            if (rootDivisions.Count != 1)
            {
                return null;
            }

            if (StockItemsToShow?.Count(i => i.WarehouseDivisionId == rootDivisions[0].Id) == 0)
            {
                return rootDivisions[0];
            }

            return null;
        }

        /// <summary>
        /// Applies the stored price only when one is stored and it differs from the current one.
        /// Setting SelectedSellingPriceId reruns the search while in Search mode.
        /// </summary>
        private void SetSellingPrice(bool isPartnerSellingPriceId)
        {
            var selectedSellingPriceIdProperty = ApplicationProperty.GetPropertyValue<Guid>("SelectedSellingPriceId");

            if (selectedSellingPriceIdProperty != null && selectedSellingPriceIdProperty != SelectedSellingPriceId)
            {
                SelectedSellingPriceId = selectedSellingPriceIdProperty.Value;
                IsBusinessPartnerSellingPriceId = isPartnerSellingPriceId;
            }
        }

        /// <summary>
        /// Calls the base first so bindings are notified before the search work starts. As an async
        /// void handler, it does not wait for the searches to finish before returning to the
        /// setter.
        /// </summary>
        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(SearchFilter))
            {
                RunSearchingTaskInParallel();
            }
            else if (args.PropertyName == nameof(SelectedSearchType))
            {
                // A new search type searches immediately instead of after the typing delay.
                if (CanStartSearchingAutomatically)
                    await ApplyAndCancelPreviousFilterForStockItemsAsync();
            }
            else if (args.PropertyName == nameof(SelectedSellingPriceId))
            {
                // A price change refreshes results only while search results are on screen.
                if (ActualTilesType == TilesType.Search)
                    await ApplyAndCancelPreviousFilterForStockItemsAsync();
            }
            else if (args.PropertyName == nameof(Document))
            {
                if (Document != null)
                {
                    await DocumentAppPropertiesService.SaveEetStatusToAppPropertyAsync(Document.EetStatus);
                }
            }
        }

        /// <summary>
        /// Maps changes to the security settings onto the bindable properties and commands that
        /// depend on them, so the UI re-reads them.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Settings.ChangePriceSecured))
            {
                this.RaisePropertyChanged(nameof(IsSellingPricesPickerEnabled));
            }
            else if (e.PropertyName == nameof(Settings.TextItemsSecured))
            {
                this.RaisePropertyChanged(nameof(AreTextItemsEnabled));
                this.IsKeyboardVisible = this.IsKeyboardVisible;
            }
            else if (e.PropertyName == nameof(Settings.DelayedDocumentSecured))
            {
                this.RaisePropertyChanged(nameof(IsToolbarCreateDelayedDocumentVisible));
            }
            else if (e.PropertyName == nameof(Settings.ChangeEetSecured))
            {
                ChangeEetStateCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == nameof(Settings.DeleteRecordsSecured))
            {
                this.RaisePropertyChanged(nameof(this.DocumentItemClickCommand));
            }
            else if (e.PropertyName == nameof(Settings.DepositsWithdrawalsSecured))
            {
                this.RaisePropertyChanged(nameof(IsToolbarDepositWithdrawalVisible));
            }
        }

        /// <summary>
        /// Limits the name to 90 characters by trimming the end of the prefix and keeping the
        /// counter whole. Example: a prefix of 88 characters with counter 123 gives 92 characters,
        /// an overrun of 2, and a prefix cut to 86. When the prefix is shorter than the overrun,
        /// the name is left untrimmed.
        /// </summary>
        private string GetDocumentItemName(string prefix, int counter)
        {
            var itemName = prefix + " " + counter;
            var overrunLength = Math.Max(itemName.Length - 90, 0);
            if (overrunLength > 0 && prefix.Length >= overrunLength)
            {
                itemName = prefix.Substring(0, prefix.Length - overrunLength) + " " + counter;
            }

            return itemName;
        }

        /// <summary>
        /// Any change to the item collection first refreshes the quantities, then the toolbar
        /// visibilities and the deposit/withdrawal command.
        /// </summary>
        private async void OnDocumentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            await this.ActualizeCurrentDocumentQuantitiesAsync();
            this.RaisePropertyChanged(nameof(IsToolbarCreateDelayedDocumentVisible));
            this.RaisePropertyChanged(nameof(IsToolbarListDelayedDocumentVisible));
            this.RaisePropertyChanged(nameof(IsToolbarDepositWithdrawalVisible));
            CreateDepositWithdrawalCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// EET status changes are saved, a business partner change refreshes the partner icons and
        /// toolbar, and a date change drops the cached calculation service provider instance.
        /// </summary>
        private async void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Document.EetStatus))
            {
                this.RaisePropertyChanged(nameof(IsSendToEetIcon));
                await DocumentAppPropertiesService.SaveEetStatusToAppPropertyAsync(Document.EetStatus);
            }
            else if (e.PropertyName == nameof(Document.BusinessPartnerId))
            {
                this.RaisePropertyChanged(nameof(BusinessPartnerIconName));
                this.RaisePropertyChanged(nameof(IsBusinessPartnerSelected));
                this.RaisePropertyChanged(nameof(IsToolbarCreateDelayedDocumentVisible));
                this.RaisePropertyChanged(nameof(IsToolbarListDelayedDocumentVisible));
            }
            else if (e.PropertyName == nameof(Document.Date))
            {
                this.ClearCachedDocumentCalculationServiceProviderInstance();
            }
        }

        /// <summary>
        /// Lets synchronous callers start the quantity refresh without awaiting it.
        /// </summary>
        private async void ActualizeCurrentDocumentQuantities()
        {
            await this.ActualizeCurrentDocumentQuantitiesAsync();
        }
    }
}
