/*
 * Drives the cash box screen's feedback area and its stock-item tile list. After an item is added
 * or an info message is set, a summary is shown and a 3-second timer clears it; each new display
 * cancels the previous timer through a shared token source. Stock tiles load page by page, with
 * the skip taken from the shown count, and a newer load cancels an older one. The file also
 * rebuilds the current document from stored app properties (items, partner, EET status, selling
 * price) and handles deleting document items, including their children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Api.Exceptions;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Factories;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.QueryParams;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.DefaultSellingPrice;
using ralsaLio.Services.Documents;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using ralsaLio.Providers;

namespace ralsaLio.ViewModels;

public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
{
    private void ShowDocumentItemPropertyChangeWarning(List<CancellationTokenSource> pendingWarnings, string warning)
    {
        // Sources already cancelled are dropped and the remaining ones cancelled, so after the add
        // below the list holds only this warning's live source.
        pendingWarnings.RemoveWhere(w => w.IsCancellationRequested);
        pendingWarnings.ForEach(w => w.Cancel());

        var cts = new CancellationTokenSource();
        var token = cts.Token;

        // The source is kept so the next warning can cancel this toast before it is shown.
        pendingWarnings.Add(cts);

        // explicitly does not use TaskExtensions.Forget()
        Task.Run(async () =>
        {
            // The token only stops the task from starting; once running, the notification is shown
            // regardless.
            await MainThread.InvokeOnMainThreadAsync(() => DependencyService.Get<IDialogService>().ShowNotification(warning));
        }, token);
    }

    private SellingPrice GetSelectedSellingPrice()
    {
        // Returns null when SelectedSellingPriceId matches no loaded price.
        return SellingPrices.FirstOrDefault(s => s.Id == SelectedSellingPriceId);
    }

    private void SetLastUsedDocumentItemValues(DocumentItem documentItem)
    {
        LastUsedDocumentItemVatRate = documentItem.VatRate;
        LastUsedDocumentItemUnitOfMeasurement = documentItem.UnitOfMeasurement;
        LastUsedDocumentItemDiscountPercentage = documentItem.DiscountPercentage;
    }

    private void DisplayLastUsedDocumentItemDescription(DocumentItem documentItem)
    {
        // Cancels the pending 3-second clear from an earlier display so it cannot wipe this new
        // text early.
        displayCancellationTokenSource?.Cancel();

        var vatRate = documentItem.VatRate;

        decimal lastUsedUnitPrice = documentItem.UnitPrice;

        var singleVatRate = true;
        decimal price = documentItem.Price;
        decimal vat = documentItem.Vat;

        // For template types 4 and 6 the shown totals come from the child items collected in
        // AddedStockItemChilds rather than from the item itself.
        if (documentItem.ItemTemplateType is 4 or 6 && AddedStockItemChilds.Any())
        {
            price = AddedStockItemChilds.Sum(x => x.Price);
            vat = AddedStockItemChilds.Sum(x => x.Vat);

            var vatCount = AddedStockItemChilds.Select(child => child.VatRate).Distinct().ToList();
            // With one distinct VAT rate the VAT suffix can still be shown; with several it is
            // left empty.
            singleVatRate = vatCount.Count == 1;

            if (singleVatRate)
            {
                // Example: children priced 100 and 50 at the same rate show a unit price of 150
                // with that rate.
                lastUsedUnitPrice = price;
                vatRate = vatCount.First();
            }
            else
            {
                // Mixed rates show the gross sum instead, since no single rate describes it.
                lastUsedUnitPrice = price + vat;
            }
        }

        // Cleared after every display so the next composite item starts with no children.
        AddedStockItemChilds.Clear();
        var vatRateText = GetVatRateDisplayText(vatRate, documentItem, singleVatRate);

        LastUsedDocumentItemText =
            $"{lastUsedUnitPrice:N} * {documentItem.Quantity} {vatRateText}";
        LastUsedDocumentItemPrice = $"{price + vat:N} {Strings.CzechCrownShortcut}";
        LastUsedDocumentItemName = documentItem.Text;
        // Mirrors the name and total price onto the external line display.
        EventSystem
            .Publish<LineDisplayDataListenerEvent, LineDisplayText>(
                new LineDisplayText { FirstLine = documentItem.Text, SecondLine = LastUsedDocumentItemPrice });

        IsRecentlyAddedDocumentItemVisible = true;
        TextTotalPrice = Strings.Subtotal;

        // Schedules the summary to disappear after 3 seconds.
        HideTemporaryDisplayText();
    }

    private string GetVatRateDisplayText(int vatId, DocumentItem documentItem, bool singleVatRate)
    {
        if (!singleVatRate)
        {
            return string.Empty;
        }
        // Throws if VatRatesList has no entry with this id.
        var vatRate = VatRatesList.First(v => (int)v.Id == vatId).Value;
        // The prefix depends on whether the item price already includes VAT.
        return (documentItem.IsVatIncluded ? "vč. " : "+ ") + vatRate + " DPH";
    }

    private void DisplayTemporaryInfoText(string text, StockItemSimple stockItemSimple = null)
    {
        displayCancellationTokenSource?.Cancel();

        LastUsedDocumentItemText = text;
        // Null when no stock item is given, leaving the name line empty.
        LastUsedDocumentItemName = stockItemSimple?.Name;
        LastUsedDocumentItemPrice = string.Empty;
        // The highlight marks this as an info message rather than an item summary;
        // ShowPermanentDisplayText removes it.
        IsLastUsedDocumentItemTextHighlighted = true;
        IsRecentlyAddedDocumentItemVisible = true;

        HideTemporaryDisplayText();
    }

    private async Task DisplayOutOfRangeAddWarningAsync(string itemName)
    {
        await DisplayOutOfRangeWarningAsync(string.Format(Strings.ItemWasNotAdded, itemName));
    }

    private async Task DisplayOutOfRangeAddRangeWarningAsync()
    {
        await DisplayOutOfRangeWarningAsync(Strings.UnableToAddDocumentItems);
    }

    private async Task DisplayOutOfRangeReplaceWarningAsync(string itemName)
    {
        await DisplayOutOfRangeWarningAsync(string.Format(Strings.ItemWasNotChanged, itemName));
    }

    private async Task DisplayOutOfRangeRemoveWarningAsync(string itemName)
    {
        await DisplayOutOfRangeWarningAsync(string.Format(Strings.ItemWasNotRemoved, itemName));
    }

    private async Task DisplayOutOfRangeWarningAsync(string message)
    {
        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning,
            Strings.Calculations_OutOfRange + " " + message, Strings.Ok);
    }

    private void HideTemporaryDisplayText()
    {
        // A fresh source per call; storing it below lets the next display call cancel this delay.
        var cts = new CancellationTokenSource();
        var token = cts.Token;

        // explicitly does not use TaskExtensions.Forget()
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromMilliseconds(3000), token);

            if (!token.IsCancellationRequested)
            {
                // Marshalled to the main thread because the cleared properties are bound to the
                // UI.
                Device.BeginInvokeOnMainThread(ShowPermanentDisplayText);
            }
        }, token);

        displayCancellationTokenSource = cts;
    }

    private void ShowPermanentDisplayText()
    {
        IsLastUsedDocumentItemTextHighlighted = false;
        IsRecentlyAddedDocumentItemVisible = false;

        LastUsedDocumentItemText = string.Empty;
        LastUsedDocumentItemPrice = string.Empty;
        LastUsedDocumentItemName = string.Empty;
    }
    private void CalculateColumnCount()
    {
        // Debounces width changes: each call cancels the earlier pending recalculation, so only
        // the last one within the wait time runs.
        calculateItemsCollectionViewWidthCancellationTokenSource?.Cancel();

        calculateItemsCollectionViewWidthCancellationTokenSource = new CancellationTokenSource();
        var token = calculateItemsCollectionViewWidthCancellationTokenSource.Token;
        // explicitly does not use TaskExtensions.Forget()
        Task.Run(async () =>
        {
            await Task.Delay(ColumnCountRecalculationWaitTimeInMilliseconds, token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            // As many tiles of the optimal width as fit into the tile area; the setter keeps the
            // count within its bounds.
            TileItemsCollectionViewColumnCount = (int)(TileItemsCollectionViewWidth / CashBoxTileItemOptimalWidth);
        }, token);
    }

    /// <summary>
    /// Clamps to the range 4..MaximumColumnCount, with 4 winning if the maximum is lower; e.g. 12
    /// with a maximum of 8 gives 8, and 2 gives 4.
    /// </summary>
    private int ChangeColumnCountIfNeeded(int columnCount)
    {
        if (columnCount > MaximumColumnCount)
        {
            columnCount = MaximumColumnCount;
        }

        return columnCount < 4
            ? 4
            : columnCount;
    }

    private async void ReloadStockItems()
    {
        // Resets paging so the next load starts again from the first page.
        noMoreItemsToLoad = false;
        CurrentlyLoadedStockItemsCount = 0;

        await LoadStockItemsAsync(ItemsToLoadCount);
    }

    private async Task LoadStockItemsAsync(int itemsCountToLoad)
    {
        // Nothing is loaded while the scanner blocks loading or when no items are requested.
        if (itemsCountToLoad <= 0 || isStockItemLoadingBlockedByScanner)
        {
            return;
        }

        IsLoadingInProgress = true;

        // Replaces the busy-indicator source so a delayed IsBusy from an earlier load cannot fire.
        busyActionCancellationTokenSource?.Cancel();
        busyActionCancellationTokenSource = new CancellationTokenSource();

        // Swaps in a new source and cancels the one it replaced, stopping any load still in
        // flight.
        Interlocked.Exchange(ref loadStockItemsCancellationTokenSource, new CancellationTokenSource())
            .Cancel();

        var token = loadStockItemsCancellationTokenSource.Token;

        var newItemsCount = 0;

        try
        {
            await TaskCancellationSupport.ProcessAndIgnoreCancellation(async () =>
            {
                SetIsBusyDelayed(busyActionCancellationTokenSource.Token);

                // The skip is the number of tiles already shown, so each call fetches the next
                // page.
                var queryParams = SetupStockItemSimpleQueryParams(StockItemsToShow.Count, itemsCountToLoad);

                var loadedItems = await StockItemService
                    .GetStockItemsAsync(queryParams, token);

                var newItems = GetNewStockItemsFromLoadedStockItems(loadedItems);

                newItemsCount = newItems.Count;

                if (newItemsCount > 0)
                {
                    await AddLoadedStockItemsToStockItemsToShowCollection(newItems, token);
                }
            });
        }
        finally
        {
            // Cancelling the busy token stops the delayed IsBusy if the load finished within 500
            // ms.
            busyActionCancellationTokenSource?.Cancel();
            IsBusy = false;

            CurrentlyLoadedStockItemsCount = StockItemsToShow.Count;
            // If the page was empty, or the load ended before the count was set, newItemsCount
            // stays 0 and further paging stops until ReloadStockItems resets it.
            noMoreItemsToLoad = newItemsCount == 0;
            isAfterFirstLoad = true;
            IsLoadingInProgress = false;
        }
    }

    private void SetIsBusyDelayed(CancellationToken token)
    {
        // The busy indicator is only used for the first page; later pages load without it.
        if (CurrentlyLoadedStockItemsCount > 0)
        {
            return;
        }

        // The 500 ms delay keeps quick loads from flashing the busy indicator.
        Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromMilliseconds(500), token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            // OnlyOnFaulted means cancellation does not run the continuation; only a faulted task
            // resets IsBusy.
            IsBusy = true;
        }, token).ContinueWith(_ => IsBusy = false, TaskContinuationOptions.OnlyOnFaulted);
    }

    private StockItemSimpleLoadQueryParams SetupStockItemSimpleQueryParams(int skip, int take)
    {
        var queryParams = new StockItemSimpleLoadQueryParams
        {
            Skip = skip,
            Take = take,
            SellingPriceGuid = SelectedSellingPriceId,
            CategoryGuid = ActualTilesType != default ? null : SelectedWarehouse?.Id ?? ZeroCategoryId,
            ZeroCategoryGuid = ZeroCategoryId
        };

        if (ActualTilesType != TilesType.WarehouseDivision)
        {
            return queryParams;
        }

        // The filter covers the selected division together with the divisions GetChildDivisions
        // returns for it.
        if (SelectedWarehouse is WarehouseDivision division)
        {
            var divisions = new List<WarehouseDivision> { division };
            divisions.AddRange(GetChildDivisions(division));
            queryParams.DivisionGuidList = divisions.Select(x => x.Id);
        }
        else
        {
            // Without a selected division the list holds only Guid.Empty.
            queryParams.DivisionGuidList = new List<Guid> { Guid.Empty };
        }

        return queryParams;
    }

    private List<StockItemSimple> GetNewStockItemsFromLoadedStockItems(IEnumerable<StockItemSimple> loadedItems)
    {
        // Sorted by normalized name, case-insensitive in the current culture; descending on UWP
        // and ascending on other platforms.
        return Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP
            ? loadedItems
                .OrderByDescending(i => i.NameNormalized, StringComparer.CurrentCultureIgnoreCase).ToList()
            : loadedItems.OrderBy(i => i.NameNormalized, StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    private async Task AddLoadedStockItemsToStockItemsToShowCollection(IList<StockItemSimple> stockItems,
        CancellationToken token)
    {
        // Quantities are updated before the items are added, so the bound tiles appear with
        // current values.
        await ActualizeCurrentDocumentQuantitiesAsync(stockItems);
        await ActualizeReservedQuantitiesAsync(stockItems, token);

        // StockItemsToShow is bound to the UI, so it is changed on the main thread.
        await MainThread.InvokeOnMainThreadAsync(() => StockItemsToShow.AddRange(stockItems));
    }

    private async Task GetUsableStockItemsCount()
    {
        var usableItemsCount = await StockItemService.GetUsableStockItemsCountAsync();

        AvailableStockItemsCount = usableItemsCount;

        if (AvailableStockItemsCount > 0)
        {
            // Hides the keyboard once there are usable stock items to show as tiles.
            IsKeyboardVisible = false;
        }
    }

    private void ClearLastUsedDocumentItemDescription()
    {
        LastUsedDocumentItemText = string.Empty;
        LastUsedDocumentItemPrice = string.Empty;
        LastUsedDocumentItemName = string.Empty;
    }

    private void InitializeForm(bool isFirstInitialization = false)
    {
        // Starts the counter at 1 when the property has never been stored.
        ItemCounter = ApplicationProperty.GetPropertyValue<int>("ItemCounter") ?? 1;
        DelayedDocument = new DelayedDocument();

        var doc = new Document(true, true);

        doc.SetDocumentRoundingByPayments();

        var wasCreatingOfDocumentEnded = ApplicationProperty.GetPropertyValue<bool>("WasCreatingOfDocumentEnded");

        // A null or true flag starts a new document and stores false; only a stored false restores
        // EET status and business partner from properties.
        if (wasCreatingOfDocumentEnded != false)
        {
            doc.EetStatus = RalsaLioEetClient.GetValidEetStatus(doc);
            ApplicationProperty.SavePropertyValue("WasCreatingOfDocumentEnded", false, true);
        }
        else
        {
            doc = SetDocumentFromStoredProperties(doc);
        }

        if (isFirstInitialization)
        {
            // On first initialization the warehouse selection is reset and a property change
            // raised.
            SelectedWarehouse = null;
            RaisePropertyChanged();
        }

        Document = doc;

        NewDocumentItem = GetNewDocumentItem();

        var docItems = ApplicationProperty
            .GetObjectPropertyValue<ObservableCollection<DocumentItem>>("DocumentItems")?
            .ToList();

        if (docItems != null && docItems.Any())
        {
            for (var i = 0; i < docItems.Count; ++i)
            {
                // Stored items are recalculated and re-linked to the newly created document's Id.
                docItems[i] = DocumentCalculationService.RecalculateDocumentItem(docItems[i]);
                docItems[i].MasterId = Document.Id;
            }

            if (!Document.Items.AddRangeSafely(docItems))
            {
                // explicitly does not use TaskExtensions.Forget()
                DisplayOutOfRangeAddRangeWarningAsync();
            }
        }

        var sellingPriceId = ApplicationProperty.GetPropertyValue<Guid>("SelectedSellingPriceId");

        // The stored price is dropped when missing or not among the loaded prices; if
        // SellingPrices is null the stored id is kept.
        if (sellingPriceId == null || SellingPrices != null && SellingPrices.All(i => i.Id != sellingPriceId.Value))
        {
            SetDefaultSellingPriceId();
        }
        else
        {
            SelectedSellingPriceId = sellingPriceId.Value;
        }

        var isBusinessPartnerSellingPriceId =
            ApplicationProperty.GetPropertyValue<bool>("IsBusinessPartnerSellingPriceId");

        if (isBusinessPartnerSellingPriceId != null)
        {
            IsBusinessPartnerSellingPriceId = isBusinessPartnerSellingPriceId.Value;
        }

        // The label shows subtotal wording while the document has items and new-purchase wording
        // otherwise.
        TextTotalPrice = Document.Items != null && Document.Items.Any()
            ? Strings.Subtotal
            : Strings.NewPurchase;

        ClearLastUsedDocumentItemDescription();
    }

    private void SetDefaultSellingPriceId()
    {
        var sellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(Settings.SyncType)
            .GetDefaultOrBasicSellingPrice();

        // Leaves the current selection untouched if no default or basic price exists.
        if (sellingPrice != null)
        {
            SelectedSellingPriceId = sellingPrice.Id;
        }
    }

    private void ChangeToDefaultSellingPriceId()
    {
        var sellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(Settings.SyncType)
            .GetDefaultOrBasicSellingPrice();

        // Notifies the user only when the selection actually changes.
        if (sellingPrice != null && SelectedSellingPriceId != sellingPrice.Id)
        {
            SelectedSellingPriceId = sellingPrice.Id;

            DependencyService.Get<IDialogService>().ShowNotification(Strings.SellingPriceWasChanged);
        }
    }

    private Document SetDocumentFromStoredProperties(Document doc)
    {
        doc.EetStatus = GetEetStatusFromStoredProperties(doc);

        var businessPartner = ApplicationProperty.GetObjectPropertyValue<BusinessPartner>("BusinessPartner");
        if (businessPartner != null)
        {
            doc.SetBusinessPartner(businessPartner);
        }

        return doc;
    }

    private DocumentEetStatusEnum GetEetStatusFromStoredProperties(Document doc)
    {
        var documentEetStatus = RalsaLioEetClient.GetValidEetStatus(doc);

        // The stored status is consulted only when the computed status is Waiting.
        if (documentEetStatus != DocumentEetStatusEnum.Waiting)
        {
            return documentEetStatus;
        }

        var eetStatusFromStoredProperties = ApplicationProperty.GetPropertyValue<int>("DocumentEetStatus");
        // Without a stored value the computed Waiting status is returned.
        if (eetStatusFromStoredProperties == null)
        {
            return documentEetStatus;
        }

        return (DocumentEetStatusEnum)eetStatusFromStoredProperties.Value;
    }

    private DocumentEetStatusEnum GetEetStatusFromDelayedDocument(DelayedDocument doc)
    {
        // The status is computed from the current time and the delayed document's payments.
        var documentEetStatus = RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now, doc.Payments);

        if (documentEetStatus != DocumentEetStatusEnum.Waiting)
        {
            return documentEetStatus;
        }

        // A computed Waiting is replaced by the delayed document's own status; NotSet keeps
        // Waiting, and an unknown value throws.
        return doc.EetStatus switch
        {
            DelayedDocumentEetStatusEnum.DoNotSend => DocumentEetStatusEnum.DoNotSend,
            DelayedDocumentEetStatusEnum.Waiting => DocumentEetStatusEnum.Waiting,
            DelayedDocumentEetStatusEnum.NotSet => documentEetStatus,
            _ => throw new EnumValueNotImplementedException<DelayedDocumentEetStatusEnum>(doc.EetStatus)
        };
    }

    private PaymentMethod GetSaleVoucherDefaultPaymentMethod()
    {
        var paymentMethodService = ContainerProvider.Resolve<PaymentMethodService>();
        // Returns null if the service cannot be resolved.
        return paymentMethodService?.GetSaleVoucherDefaultPaymentMethod();
    }

    private async void DeleteDocumentItem(DocumentItem documentItem)
    {
        var result = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocumentItem,
            string.Format(Strings.ConfirmDeleteDocumentItem, documentItem.Text), Strings.Ok,
            Strings.Cancel);

        if (result)
        {
            var itemNotDeleted = false;

            var itemsToDelete = new List<DocumentItem>();

            // When the item has children, a second dialog asks whether to delete them too.
            if (Document.Items.Any(i => i.ParentItemId == documentItem.Id))
            {
                var res = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.DeleteChildDocumentItems,
                    Strings.ConfirmDeleteChildDocumentItems, Strings.Ok,
                    Strings.Cancel);

                if (res)
                {
                    var docItems = Document.Items
                        .Where(i => i.ParentItemId == documentItem.Id)
                        .ToList();

                    // Only children that pass CanDeleteDocumentItem are deleted; any refused child
                    // sets the flag for the not-allowed dialog.
                    itemsToDelete = docItems.Where(CanDeleteDocumentItem).ToList();

                    itemNotDeleted = itemsToDelete.Count < docItems.Count;
                }
                else
                {
                    // Declining keeps the children but detaches them from the parent being
                    // deleted.
                    foreach (var item in Document.Items.Where(i => i.ParentItemId == documentItem.Id))
                    {
                        item.ParentItemId = null;
                        item.RelationType = default;
                    }
                }
            }

            // The parent itself goes through the same check; if refused, its children may still be
            // removed.
            if (CanDeleteDocumentItem(documentItem))
            {
                itemsToDelete.Add(documentItem);
            }
            else
            {
                itemNotDeleted = true;
            }

            var removed = Document.Items.RemoveRangeSafely(itemsToDelete);

            // The items are saved to the app property after they are removed.
            SaveDocItemsToAppProperty();

            // An out-of-range warning takes precedence over the not-allowed dialog; only one of
            // them is shown.
            if (!removed)
            {
                await DisplayOutOfRangeRemoveWarningAsync(documentItem.Text);
            }
            else if (itemNotDeleted)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
                    Strings.DeleteDocumentItemNotAllowed, Strings.Ok);
            }
        }
    }

    private bool CanDeleteDocumentItem(DocumentItem documentItem)
    {
        // Items without a template and template types 2, 3, 4 and 6 are never restricted.
        if (!documentItem.ItemTemplateId.HasValue ||
            (documentItem.ItemTemplateType == 2 ||
             documentItem.ItemTemplateType == 4 ||
             documentItem.ItemTemplateType == 6 ||
             documentItem.ItemTemplateType == 3))
        {
            return true;
        }

        var stockItem = StockItemService.GetStockItem(documentItem.ItemTemplateId.Value, GetSelectedSellingPrice(), true);
        // An item whose stock record cannot be found can be deleted.
        if (stockItem == null)
        {
            return true;
        }

        // With no reserved quantity, deletion is allowed when
        // GetIsNegativeStockQuantityInWarehouseDivision returns true for the item's division.
        if (stockItem.PhReservedQuantity <= 0 &&
            GetIsNegativeStockQuantityInWarehouseDivision(stockItem.WarehouseDivisionId))
        {
            return true;
        }

        // Otherwise the available quantity plus the item's quantity must stay non-negative; e.g.
        // available 1 with quantity -3 gives -2 and is refused, while quantity 3 gives 4 and is
        // allowed.
        if (StockItemsQuantityHelper.GetAvailableQuantity(stockItem, Document) + documentItem.Quantity >= 0)
        {
            return true;
        }

        return false;
    }
}
