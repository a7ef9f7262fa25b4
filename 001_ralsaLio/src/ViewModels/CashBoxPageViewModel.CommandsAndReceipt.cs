using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Models;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    /// <summary>
    /// The cash box's commands and the steps that put items on the receipt and keep the tiles'
    /// quantities in step with it.
    /// </summary>
    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        /// <summary>
        /// Resizes come in bursts; the column count is worked out once they have settled.
        /// </summary>
        private const int ColumnCountRecalculationWaitTimeInMilliseconds = 300;

        private DelegateCommand<DocumentItem> documentItemClickCommand;

        #region Properties

        /// <summary>
        /// The key under which the chosen warehouse is remembered.
        /// </summary>
        private Guid? SelectedWarehouseId => SelectedWarehouse?.Id;

        /// <summary>
        /// Tiles are square: the width of one column.
        /// </summary>
        public double ActualColumnWidth => TileItemsCollectionViewWidth > 0
            ? TileItemsCollectionViewWidth / TileItemsCollectionViewColumnCount
            : CashBoxTileItemOptimalWidth;

        /// <summary>
        /// SelectedForChange while a receipt line is being edited, so its selection is kept.
        /// </summary>
        public DocumentItemState DocumentItemState { get; private set; }

        #endregion

        #region Commands

        public DelegateCommand AddNewDocumentItemCommand { get; }

        public AsyncDelegateCommand SelectBusinessPartnerCommand { get; }

        public DelegateCommand<IWarehouse> SelectWarehouseCommand { get; }

        public DelegateCommand UnselectWarehouseCommand { get; }

        public DelegateCommand OpenDocumentItemsWindowCommand { get; }

        public DelegateCommand CloseDocumentItemsWindowCommand { get; }

        public AsyncDelegateCommand DocumentPrintPreviewCommand { get; }

        public DelegateCommand<StockItemSimple> AddStockItemToDocumentCommand => addStockItemToDocumentCommand ??=
            new DelegateCommand<StockItemSimple>(ExecuteAddStockItemToDocument, CanExecuteAddStockItemToDocument).ObservesProperty(() => IsBusy);

        public DelegateCommand<StockItemSimple> CreateAndEditDocumentItemCommand => createAndEditDocumentItemCommand ??=
            new DelegateCommand<StockItemSimple>(ExecuteCreateAndEditDocumentItem, CanExecuteAddStockItemToDocument).ObservesProperty(() => IsBusy);

        public DelegateCommand<Func<DocumentItem>> CreateAndEditTextDocumentItemCommand => createAndEditTextDocumentItemCommand ??=
            new DelegateCommand<Func<DocumentItem>>(ExecuteCreateAndEditTextDocumentItem, CanExecuteCreateAndEditTextDocumentItemCommand).ObservesProperty(() => IsBusy);

        public DelegateCommand ProcessPaymentCommand => processPaymentCommand ??=
            new DelegateCommand(ExecuteProcessPayment, CanExecuteProcessPayment).ObservesProperty(() => IsBusy).ObservesProperty(() => IsPaymentProcessing);

        public DelegateCommand UnselectBusinessPartnerCommand => unselectBusinessPartnerCommand ??=
            new DelegateCommand(ExecuteUnselectBusinessPartner, CanExecuteSelectBusinessPartner).ObservesProperty(() => IsBusy);

        public DelegateCommand OpenDelayedDocumentCommand => openDelayedDocumentCommand ??=
            new DelegateCommand(ExecuteOpenDelayedDocument, () => !IsBusy && IsEditable).ObservesProperty(() => IsBusy);

        public AsyncDelegateCommand OpenListDelayedDocumentCommand => openListDelayedDocumentCommand ??=
            new AsyncDelegateCommand(ExecuteOpenListDelayedDocument, () => !IsBusy).ObservesProperty(() => IsBusy);

        public DelegateCommand<DocumentItem> EditDocumentItemCommand => editDocumentItemCommand ??=
            new DelegateCommand<DocumentItem>(ExecuteEditDocumentItem, documentItem => !IsBusy && IsEditable).ObservesProperty(() => IsBusy);

        public DelegateCommand<DocumentItem> ShowActionSheetCommand => showActionSheetCommand ??=
            new DelegateCommand<DocumentItem>(ExecuteShowActionSheet, documentItem => !IsBusy && IsEditable).ObservesProperty(() => IsBusy);

        /// <summary>
        /// A tap on a receipt line offers to edit or delete it; without the right to delete
        /// records it opens the line for editing straight away.
        /// </summary>
        public DelegateCommand<DocumentItem> DocumentItemClickCommand => Settings.DeleteRecordsSecured ? ShowActionSheetCommand : EditDocumentItemCommand;

        /// <summary>
        /// The menu button of a receipt line offers to edit or delete it.
        /// </summary>
        public DelegateCommand<DocumentItem> DocumentItemMenuCommand => documentItemMenuCommand ??=
            new DelegateCommand<DocumentItem>(ExecuteShowActionSheet, documentItem => !IsBusy && IsEditable).ObservesProperty(() => IsBusy);

        /// <summary>
        /// Shows the camera scanner, ready to read, or hides it.
        /// </summary>
        public DelegateCommand ShowCameraScannerCommand => showCameraScannerCommand ??=
            new DelegateCommand(ExecuteShowCameraScanner, () => !IsBusy).ObservesProperty(() => IsBusy);

        /// <summary>
        /// A code read by the camera is searched like one from a hardware scanner; without
        /// continuous scanning the camera stops reading after each code.
        /// </summary>
        public DelegateCommand<ZXing.Result> ScanResultCommand => scanResultCommand ??=
            new DelegateCommand<ZXing.Result>(ExecuteScanResult);

        #endregion

        #region Command handlers

        private void ExecuteShowCameraScanner()
        {
            var isVisible = !IsCameraScannerVisible;
            IsCameraScannerVisible = isVisible;
            IsCameraScannerAnalyzing = isVisible;
        }

        private void ExecuteScanResult(ZXing.Result result)
        {
            if (string.IsNullOrWhiteSpace(result?.Text))
            {
                return;
            }

            if (!CameraScanner.IsContinuousScanningActive)
            {
                IsCameraScannerAnalyzing = false;
            }

            Device.BeginInvokeOnMainThread(async () => await AddItemFromScanner(result.Text));
        }

        private void ExecuteAddNewDocumentItem()
        {
            var documentItem = DocumentCalculationService.RecalculateDocumentItem(NewDocumentItem.CreateCopy());
            if (documentItem == null)
            {
                // explicitly does not use TaskExtensions.Forget()
                DisplayOutOfRangeAddWarningAsync(NewDocumentItem.Text);
                return;
            }

            AddDocumentItemToDocument(documentItem);
            SaveDocItemsToAppProperty();
            DisplayLastUsedDocumentItemDescription(documentItem);
        }

        private bool CanExecuteSelectBusinessPartner() => !IsBusy && IsEditable;

        private async void ExecuteSelectBusinessPartner()
        {
            await NavigationService.NavigateToAsync(nameof(Views.AddressBookTransferPage));
        }

        /// <summary>
        /// Removes the partner from the receipt; a price list taken from the partner goes back to
        /// the default one.
        /// </summary>
        private async void ExecuteUnselectBusinessPartner()
        {
            Document.UnsetBusinessPartner();
            await ApplicationProperty.SavePropertyValueAsync("BusinessPartner", null, true);

            if (IsBusinessPartnerSellingPriceId)
            {
                ChangeToDefaultSellingPriceId();
            }
        }

        private bool CanExecuteSelectWarehouseCommand(IWarehouse warehouse) => !IsBusy && IsEditable;

        private void ExecuteSelectWarehouse(IWarehouse warehouse)
        {
            SelectedWarehouse = warehouse;
        }

        private bool CanExecuteUnselectWarehouseCommand() => !IsBusy && IsEditable;

        private void ExecuteUnselectWarehouse()
        {
            SelectedWarehouse = null;
        }

        private bool CanExecuteOpenDocumentItemsWindowCommand() => true;

        private void ExecuteOpenDocumentItemsWindow()
        {
            IsDocumentItemsWindowOpened = true;
        }

        private bool CanExecuteCloseDocumentItemsWindowCommand() => true;

        private void ExecuteCloseDocumentItemsWindow()
        {
            IsDocumentItemsWindowOpened = false;
        }

        private bool CanExecuteDocumentPrintPreview() => !IsBusy;

        /// <summary>
        /// Shows the receipt as the selected printer would print it.
        /// </summary>
        private async void ExecuteDocumentPrintPreview()
        {
            var printable = new SaleVoucherPrintContainer(Document, CultureInfo.CurrentCulture);
            var paragon = RalsaLioPrintHelper.GetParagonForPreview(printable, Printer);

            await NavigationService.NavigateToAsync(nameof(Views.PrintPreviewPage), new NavigationParameters { { "PrintPreview", paragon } });
        }

        private bool CanExecuteAddStockItemToDocument(StockItemSimple stockItemSimple) => !IsBusy && IsEditable;

        /// <summary>
        /// A tap on a tile adds the item in the quantity typed on the keyboard (one when none was
        /// typed), after the stock check.
        /// </summary>
        private async void ExecuteAddStockItemToDocument(StockItemSimple stockItemSimple)
        {
            var stockItem = StockItemService.GetStockItem(stockItemSimple.Id, GetSelectedSellingPrice(), false);
            if (stockItem == null)
            {
                return;
            }

            var quantity = KeyboardQuantity;
            if (!quantity.HasValue)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.QuantityOutOfRange, Strings.Ok);
                return;
            }

            var availability = CheckStockItemAvailability(stockItem, quantity.Value, CancellationToken.None);
            if (!availability.IsValid)
            {
                DisplayTemporaryInfoText(availability.ErrorMessage, stockItemSimple);
                return;
            }

            await AddStockItemToDocument(stockItem, quantity.Value, CancellationToken.None);
        }

        /// <summary>
        /// A long press on a tile opens the item's detail before it goes on the receipt.
        /// </summary>
        private async void ExecuteCreateAndEditDocumentItem(StockItemSimple stockItemSimple)
        {
            var stockItem = StockItemService.GetStockItem(stockItemSimple.Id, GetSelectedSellingPrice(), false);
            if (stockItem == null)
            {
                return;
            }

            var documentItem = DocumentCalculationService.RecalculateDocumentItem(stockItem.ToDocumentItem());
            if (documentItem == null)
            {
                await DisplayOutOfRangeAddWarningAsync(stockItem.Name);
                return;
            }

            await NavigationService.NavigateToAsync(nameof(Views.DocumentItemEditPage), new NavigationParameters
            {
                { "DocumentItem", documentItem },
                { "StockItem", stockItem },
                { "AvailableQuantity", stockItemSimple.AvailableQuantity },
                { "Document", Document },
                { "Divisions", Divisions },
                { "LongPressUsed", true }
            });
        }

        private bool CanExecuteCreateAndEditTextDocumentItemCommand(Func<DocumentItem> getDocumentItem) => !IsBusy && AreTextItemsEnabled;

        /// <summary>
        /// Opens the detail of a new text line, prefilled with what the keyboard holds.
        /// </summary>
        private async void ExecuteCreateAndEditTextDocumentItem(Func<DocumentItem> getDocumentItem)
        {
            var documentItem = getDocumentItem?.Invoke() ?? GetNewDocumentItem();

            await NavigationService.NavigateToAsync(nameof(Views.DocumentItemEditPage), new NavigationParameters
            {
                { "DocumentItem", documentItem },
                { "Document", Document },
                { "Divisions", Divisions },
                { "LongPressUsed", true }
            });
        }

        private bool CanExecuteProcessPayment() => !IsBusy && !IsPaymentProcessing && IsEditable;

        /// <summary>
        /// Hands the receipt to the payment page; an empty receipt has nothing to pay.
        /// </summary>
        private async void ExecuteProcessPayment()
        {
            if (!Document.Items.Any())
            {
                return;
            }

            IsPaymentProcessing = true;
            TurnOffCameraScanner();

            await NavigationService.NavigateToAsync(nameof(Views.CashBoxPayment.SaleVoucherCashBoxPaymentPage), new NavigationParameters
            {
                { "Document", Document },
                { "SellingPriceId", SelectedSellingPriceId },
                { "SellingPrices", SellingPrices }
            });
        }

        /// <summary>
        /// Parks the receipt: the delayed document page takes a copy of it.
        /// </summary>
        private async void ExecuteOpenDelayedDocument()
        {
            DelayedDocument.SetDelayedDocument(Document, SelectedSellingPriceId, ItemCounter, ApplicationProperty.GetStringPropertyValue("DelayedDocumentAccount"));

            await NavigationService.NavigateToAsync(nameof(Views.DelayedDocumentPage), new NavigationParameters
            {
                { nameof(DelayedDocument), DelayedDocument }
            });
        }

        private async void ExecuteEditDocumentItem(DocumentItem documentItem)
        {
            DocumentItemState = DocumentItemState.SelectedForChange;

            var parameters = new NavigationParameters
            {
                { "DocumentItem", documentItem },
                { "Document", Document },
                { "Divisions", Divisions }
            };

            // The detail checks the stock left after the line; the line's own quantity is still
            // counted on the receipt, so it is given back here.
            var stockItem = documentItem.ItemTemplateId.HasValue ? StockItemService.GetStockItem(documentItem.ItemTemplateId.Value, GetSelectedSellingPrice(), true) : null;
            if (stockItem != null)
            {
                parameters.Add("StockItem", stockItem);
                parameters.Add("AvailableQuantity", StockItemsQuantityHelper.GetAvailableQuantity(stockItem, Document) + documentItem.Quantity);
            }

            await NavigationService.NavigateToAsync(nameof(Views.DocumentItemEditPage), parameters);
        }

        private async void ExecuteShowActionSheet(DocumentItem documentItem)
        {
            var buttons = new CancelableActionSheetButtons
            {
                ActionSheetButton.CreateButton(Strings.Edit, () => ExecuteEditDocumentItem(documentItem)),
                ActionSheetButton.CreateButton(Strings.Delete, () => DeleteDocumentItem(documentItem))
            };

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(documentItem.Text, buttons.ToArray());
        }

        #endregion

        #region Receipt

        /// <summary>
        /// Drops the current receipt; the next read of Document starts a new one.
        /// </summary>
        public void UnsetDocument()
        {
            if (document != null)
            {
                document.Items.CollectionChanged -= OnDocumentItemsCollectionChanged;
                document.PropertyChanged -= OnDocumentPropertyChanged;
            }

            Document = null;
        }

        /// <summary>
        /// A deposit or withdrawal was made from this receipt, so it starts again empty.
        /// </summary>
        private void ResetDocumentAfterReturnFromDepositOrWithdrawalPage()
        {
            if (!IsDepositOrWithdrawalPageOpened)
            {
                return;
            }

            IsDepositOrWithdrawalPageOpened = false;
            InitializeForm(false);
        }

        private void AddNewDocumentItemFromKeyboardOutput(KeyboardOutput keyboardOutput)
        {
            var documentItem = GetNewDocumentItem();
            documentItem.UnitPrice = keyboardOutput.Price;
            documentItem.Quantity = keyboardOutput.Quantity;
            documentItem.VatRate = keyboardOutput.VatRate;
            documentItem.DiscountPercentage = keyboardOutput.DiscountPercentage;

            var text = documentItem.Text;
            documentItem = DocumentCalculationService.RecalculateDocumentItem(documentItem);
            if (documentItem == null)
            {
                // explicitly does not use TaskExtensions.Forget()
                DisplayOutOfRangeAddWarningAsync(text);
                return;
            }

            AddDocumentItemToDocument(documentItem);
            SaveDocItemsToAppProperty();
            DisplayLastUsedDocumentItemDescription(documentItem);
        }

        /// <summary>
        /// Puts a stock item on the receipt in the given quantity.
        /// </summary>
        private async Task<bool> AddStockItemToDocument(StockItem stockItem, decimal quantity, CancellationToken token)
        {
            var documentItem = stockItem.ToDocumentItem();
            documentItem.Quantity = quantity;

            documentItem = DocumentCalculationService.RecalculateDocumentItem(documentItem);
            if (documentItem == null)
            {
                await DisplayOutOfRangeAddWarningAsync(stockItem.Name);
                return false;
            }

            token.ThrowIfCancellationRequested();

            AddDocumentItemToDocument(documentItem);
            SaveDocItemsToAppProperty();
            DisplayLastUsedDocumentItemDescription(documentItem);

            return true;
        }

        /// <summary>
        /// Adds the line; a set or a package brings its parts as lines of its own, which carry the
        /// price, and a stock item brings the items tied to it. A free line moves the item counter
        /// on.
        /// </summary>
        private void AddDocumentItemToDocument(DocumentItem documentItem)
        {
            documentItem.MasterId = Document.Id;
            var documentItems = new List<DocumentItem> { documentItem };

            if (documentItem.ItemTemplateId.HasValue)
            {
                if (documentItem.ItemTemplateType.HasValue
                    && documentItem.ItemTemplateType.Value.In((int)StockItemType.Complet, (int)StockItemType.Suite))
                {
                    var relationType = documentItem.ItemTemplateType == (int)StockItemType.Complet
                        ? DocumentItemRelationType.CompletRelation
                        : DocumentItemRelationType.SuiteRelation;

                    foreach (var childStockItem in StockItemService.GetChildStockItemsWithSellingPrice(documentItem.ItemTemplateId.Value, GetSelectedSellingPrice()))
                    {
                        var childItem = CreateRelatedDocumentItem(childStockItem, childStockItem.Quantity * documentItem.Quantity, documentItem, relationType);
                        if (childItem != null)
                        {
                            documentItems.Add(childItem);
                            AddedStockItemChilds.Add(childItem);
                        }
                    }

                    documentItem.ConvertSuiteOrCompletToTextItem();
                }

                var tiedQuantities = StockItemService.GetTiedStockItems(documentItem.ItemTemplateId.Value);
                foreach (var tiedStockItem in StockItemService.GetTiedStockItemsWithSellingPrice(documentItem.ItemTemplateId.Value, GetSelectedSellingPrice(), CancellationToken.None))
                {
                    var tiedQuantity = tiedQuantities.FirstOrDefault(t => t.TiedStockItemId == tiedStockItem.Id)?.Quantity ?? 1;
                    var tiedItem = CreateRelatedDocumentItem(tiedStockItem, tiedQuantity * documentItem.Quantity, documentItem, DocumentItemRelationType.TiedRelation);
                    if (tiedItem != null)
                    {
                        documentItems.Add(tiedItem);
                    }
                }
            }
            else
            {
                ItemCounter++;
            }

            if (!Document.Items.AddRangeSafely(documentItems))
            {
                AddedStockItemChilds.Clear();
                // explicitly does not use TaskExtensions.Forget()
                DisplayOutOfRangeAddWarningAsync(documentItem.Text);
                return;
            }

            SetLastUsedDocumentItemValues(documentItem);
            NewDocumentItem = GetNewDocumentItem();
            ScrollToAction?.Invoke(documentItem);
        }

        private DocumentItem CreateRelatedDocumentItem(StockItem stockItem, decimal quantity, DocumentItem parentItem, DocumentItemRelationType relationType)
        {
            var documentItem = stockItem.ToDocumentItem();
            documentItem.Quantity = quantity;
            documentItem.ParentItemId = parentItem.Id;
            documentItem.RelationType = (int)relationType;
            documentItem.MasterId = Document.Id;

            return DocumentCalculationService.RecalculateDocumentItem(documentItem);
        }

        /// <summary>
        /// A scanned code is searched like typed text; an exact hit goes straight on the receipt.
        /// </summary>
        private async Task AddItemFromScanner(string input)
        {
            IsSearchFilterFromScanner = true;
            SearchFilter = input.Trim();
            IsSearchFilterFromScanner = false;

            await ApplyAndCancelPreviousFilterForStockItemsAsync(true);
        }

        /// <summary>
        /// The quantity a scanned code stands for: a weight code carries the weight in grams in
        /// its digits 8 to 12, any other code stands for one piece.
        /// </summary>
        private decimal GetStockItemQuantity(StockItem stockItem)
        {
            if (stockItem.IsWeightEan
                && SearchFilter?.Length == 13
                && decimal.TryParse(SearchFilter.Substring(7, 5), NumberStyles.None, CultureInfo.InvariantCulture, out var grams))
            {
                return grams / 1000m;
            }

            return 1;
        }

        private void TurnOffCameraScanner()
        {
            IsCameraScannerAnalyzing = false;
            IsCameraScannerVisible = false;
        }

        /// <summary>
        /// Whether the division lets its items go below zero; an item without a known division
        /// may not.
        /// </summary>
        private bool GetIsNegativeStockQuantityInWarehouseDivision(Guid warehouseDivisionId)
        {
            return Divisions.FirstOrDefault(d => d.Id == warehouseDivisionId)?.AllowNegativeStockQuantity ?? false;
        }

        public void SetDelayedDocumentsCount()
        {
            DelayedDocumentsCount = DelayedDocumentRepository.GetCount();
        }

        #endregion

        #region Quantities of the tiles

        private async void ActualizeReservedQuantities()
        {
            await ActualizeReservedQuantitiesAsync();
        }

        private Task ActualizeReservedQuantitiesAsync()
        {
            return ActualizeReservedQuantitiesAsync(StockItemsToShow.ToList(), CancellationToken.None);
        }

        /// <summary>
        /// Parked receipts hold their items back from the stock shown on the tiles.
        /// </summary>
        private Task ActualizeReservedQuantitiesAsync(IList<StockItemSimple> stockItems, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var delayedQuantities = DelayedDocumentRepository.GetAllDelayedDocumentItemsQuantities(token);
                foreach (var stockItem in stockItems)
                {
                    stockItem.ReservedQuantity = delayedQuantities.TryGetValue(stockItem.Id, out var quantity) ? quantity : 0;
                }
            }, token);
        }

        public Task ActualizeCurrentDocumentQuantitiesAsync()
        {
            return ActualizeCurrentDocumentQuantitiesAsync(StockItemsToShow.ToList());
        }

        /// <summary>
        /// The tiles show how much of each item the open receipt already holds.
        /// </summary>
        private Task ActualizeCurrentDocumentQuantitiesAsync(IList<StockItemSimple> stockItems)
        {
            var documentItems = document?.Items.ToList() ?? new List<DocumentItem>();
            foreach (var stockItem in stockItems)
            {
                stockItem.CurrentDocumentQuantity = StockItemsQuantityHelper.GetStockItemQuantityInDocument(documentItems, stockItem.Id);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the stock quantities saved with a receipt over to the tiles.
        /// </summary>
        public void ActualizeDbQuantities(Dictionary<Guid, decimal> newStockItemQuantities)
        {
            foreach (var stockItem in StockItemsToShow.Where(i => newStockItemQuantities.ContainsKey(i.Id)))
            {
                stockItem.Quantity = newStockItemQuantities[stockItem.Id];
            }
        }

        #endregion

        #region Calculation

        private DocumentCalculationService CreateDocumentCalculationServiceForCurrentDocument()
        {
            var calculationService = DocumentCalculationServiceProvider.Instance.CreateDocumentCalculationService(Document);
            calculationService.SetIsCashPaymentType(Document.RoundingDocument);

            return calculationService;
        }

        private void ClearCachedDocumentCalculationServiceProviderInstance()
        {
            documentCalculationService = null;
        }

        /// <summary>
        /// The receipt's lines are worked out again with the rules of its date; a line the rules
        /// no longer allow stays as it was.
        /// </summary>
        private void RecalculateDocumentItems(Document recalculatedDocument)
        {
            var calculationService = DocumentCalculationServiceProvider.Instance.CreateDocumentCalculationService(recalculatedDocument);
            for (var i = 0; i < recalculatedDocument.Items.Count; i++)
            {
                var documentItem = calculationService.RecalculateDocumentItem(recalculatedDocument.Items[i]);
                if (documentItem != null)
                {
                    recalculatedDocument.Items[i] = documentItem;
                }
            }
        }

        private void SetVatCalculationMethodToDocument(Document calculatedDocument)
        {
            calculatedDocument.VatCalculationMethod = DocumentCalculationServiceProvider.Instance.CreateDocumentCalculationService(calculatedDocument).VatCalculationMethod;
        }

        #endregion

        #region Toolbar

        /// <summary>
        /// The toolbar item for the tile type shown, offered when the radio buttons do not fit into
        /// the toolbar.
        /// </summary>
        private bool IsToolbarItemWarehouseVisible(TilesType tilesType) =>
            IsToolbarItemVisible && !IsInToolbarSpaceForWarehouseRadiobuttons && ActualTilesType == tilesType;

        #endregion
    }
}
