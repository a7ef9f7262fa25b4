/*
 * Holds the bindable state of the cash box sale screen and builds it in the constructor. The
 * constructor resolves repositories and creates commands, then loads selling prices, VAT rates,
 * categories and stock-item-to-category links. It restores the saved search type and warehouse
 * from application properties and subscribes to selling-price, hardware keyboard and barcode
 * scanner events. Most setters notify the computed properties that depend on them, so layout and
 * toolbar visibility follow page size, document content and settings. A parked (delayed) document
 * can be turned back into the current Document, after which its stored record is deleted and its
 * partner, account and note are persisted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Api.Services;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Converters;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Services.Print;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ralsaLio.Models.Extensions;
using ralsaLio.Resources;
using ralsaLio.UITests.Constants;

namespace ralsaLio.ViewModels
{
    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        /// <summary>
        /// Created with the instance, so the field holds a live, uncancelled source even before any
        /// stock item load has started.
        /// </summary>
        private CancellationTokenSource loadStockItemsCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Starting tile layout values: an optimal tile width of 100.0 and four columns in the tile
        /// collection view.
        /// </summary>
        private double cashBoxTileItemOptimalWidth = 100.0;
        private int tileItemsCollectionViewColumnCount = 4;
        /// <summary>
        /// One list per warning kind is passed to ShowDocumentItemPropertyChangeWarning, so
        /// removed-EET-type warnings and changed-VAT-rate warnings are tracked apart; the
        /// references are readonly but the lists' contents can change.
        /// </summary>
        private readonly List<CancellationTokenSource> pendingRemovedEetItemTypesWarnings = new List<CancellationTokenSource>();
        private readonly List<CancellationTokenSource> pendingChangedVatRateWarnings = new List<CancellationTokenSource>();

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    // Besides its own notification, a change re-evaluates CanExecute on five
                    // commands, so their buttons enable or disable with the busy state; each cast
                    // throws if the command is not a DelegateCommandBase.
                    RaisePropertyChanged(nameof(IsBusy));
                    ((DelegateCommandBase) ChangeEetStateCommand).RaiseCanExecuteChanged();
                    ((DelegateCommandBase) SelectBusinessPartnerCommand).RaiseCanExecuteChanged();
                    ((DelegateCommandBase) DocumentPrintPreviewCommand).RaiseCanExecuteChanged();
                    ((DelegateCommandBase) ShowWarehouseDivisionCommand).RaiseCanExecuteChanged();
                    ((DelegateCommandBase) ShowWarehouseCategoryCommand).RaiseCanExecuteChanged();
                    // Raised last, after the command states are refreshed.
                    RaiseIsFormBusyChanged();
                }
            }
        }

        public string BusyMessage
        {
            get => busyMessage;
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    RaisePropertyChanged(nameof(BusyMessage));
                }
            }
        }

        public string TextTotalPrice
        {
            get => textTotalPrice;
            set
            {
                if (textTotalPrice != value)
                {
                    textTotalPrice = value;
                    RaisePropertyChanged(nameof(TextTotalPrice));
                    // IsTotalPriceVisible is derived from this text, so it must be re-read
                    // whenever the text changes.
                    RaisePropertyChanged(nameof(IsTotalPriceVisible));
                }
            }
        }

        /// <summary>
        /// A null Document or any status other than Waiting gives the off icon.
        /// </summary>
        public string IsSendToEetIcon => Document?.EetStatus == Eet.DocumentEetStatusEnum.Waiting ? ImageConstants.EetOn : ImageConstants.EetOff;

        private Models.Settings Settings { get; }
        /// <summary>
        /// Built on first use as a JSON round-trip copy of the cached printer, so changes to this
        /// copy do not reach CompanyCacheProvider.Printer; later changes to the cache are not seen
        /// once the copy exists. If the cached printer is null the round trip yields null and the
        /// copy is attempted again on the next read.
        /// </summary>
        private Printer Printer => printer ?? (printer = JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(CompanyCacheProvider.Printer)));

        /// <summary>
        /// A null Document counts as no partner selected, for both the icon and the flag below.
        /// </summary>
        public string BusinessPartnerIconName => Document?.BusinessPartnerId != null ? ImageConstants.BusinessPartnerSelected : ImageConstants.BusinessPartnerUnselected;
        public bool IsBusinessPartnerSelected => Document?.BusinessPartnerId != null;

        /// <summary>
        /// Set for input that came from a scanner; CanStartSearchingAutomatically returns false
        /// while it is set.
        /// </summary>
        private bool IsSearchFilterFromScanner { get; set; }

        public string SearchFilter
        {
            get => searchFilter;
            set
            {
                if (searchFilter != value)
                {
                    searchFilter = value;
                    RaisePropertyChanged();
                }
            }
        }

        public IEnumerable<ComboListItem> SearchTypesList { get; set; }
        public SearchType SelectedSearchType
        {
            get => selectedSearchType;
            set
            {
                if (selectedSearchType != value)
                {
                    selectedSearchType = value;
                    // The new value is persisted as an int, which the constructor reads back to
                    // restore the choice.
                    ApplicationProperty.SavePropertyValue(nameof(SelectedSearchType), (int) value);
                    RaisePropertyChanged();
                }

                // Runs even when the value did not change, so the first assignment in the
                // constructor always sets the keyboard; Price searches get the numeric keyboard,
                // every other type the default one.
                SearchBarKeyboard = selectedSearchType == SearchType.Price ? Keyboard.Numeric : Keyboard.Default;
            }
        }

        /// <summary>
        /// Automatic search starts only from typed text of at least three characters: "ab" does not
        /// start it, "abc" does, and scanner input never does.
        /// </summary>
        private bool CanStartSearchingAutomatically => SearchFilter != null && SearchFilter.Length >= 3 && !IsSearchFilterFromScanner;

        public Keyboard SearchBarKeyboard
        {
            get => searchBarKeyboard;
            set
            {
                if (searchBarKeyboard != value)
                {
                    searchBarKeyboard = value;
                    RaisePropertyChanged(nameof(SearchBarKeyboard));
                }
            }
        }


        public Guid SelectedSellingPriceId
        {
            get => selectedSellingPriceId;
            set
            {
                if (SelectedSellingPriceId != value)
                {
                    selectedSellingPriceId = value;
                    // The chosen list is persisted, and the flag below is cleared because a price
                    // chosen here is not one taken from a business partner.
                    ApplicationProperty.SavePropertyValue(nameof(SelectedSellingPriceId), value);
                    IsBusinessPartnerSellingPriceId = false;
                    // In category or division tile views the shown stock items are dropped, so
                    // tiles must be rebuilt for the new price list.
                    if (ActualTilesType is TilesType.WarehouseCategory or TilesType.WarehouseDivision)
                    {
                        StockItemsToShow = null;
                    }
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Persisted but not bound: the setter saves the value and raises no change notification.
        /// </summary>
        private bool IsBusinessPartnerSellingPriceId
        {
            get => isBusinessPartnerSellingPriceId;
            set
            {
                if (isBusinessPartnerSellingPriceId != value)
                {
                    isBusinessPartnerSellingPriceId = value;
                    ApplicationProperty.SavePropertyValue(nameof(IsBusinessPartnerSellingPriceId), value);
                }
            }
        }

        /// <summary>
        /// Distinguishes no stock items at all from stock items that exist but none of which is
        /// loaded.
        /// </summary>
        public string LabelNoRecordsText => AvailableStockItemsCount == 0 ? Strings.NoAvailableStockItems : Strings.NoRecords;

        /// <summary>
        /// Hidden while the keyboard, camera scanner or loading indicator is shown; otherwise shown
        /// when nothing is available or nothing is loaded.
        /// </summary>
        public bool IsLabelNoRecordsVisible => !(IsKeyboardVisible || IsCameraScannerVisible || IsLoadingInProgress) && (AvailableStockItemsCount == 0 || CurrentlyLoadedStockItemsCount == 0);

        private int CurrentlyLoadedStockItemsCount
        {
            get => currentlyLoadedStockItemsCount;
            set
            {
                // Equal values return early, so the three notifications fire only on a real
                // change.
                if (currentlyLoadedStockItemsCount == value)
                {
                    return;
                }
                currentlyLoadedStockItemsCount = value;
                RaisePropertyChanged(nameof(CurrentlyLoadedStockItemsCount));
                RaisePropertyChanged(nameof(IsLabelNoRecordsVisible));
                RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
            }
        }

        public bool IsPageHigher
        {
            get => isPageHigher;
            set
            {
                if (isPageHigher != value)
                {
                    // Page height drives every toolbar and tile-menu visibility listed below, so
                    // each is notified on a change.
                    isPageHigher = value;
                    RaisePropertyChanged(nameof(IsPageHigher));
                    RaisePropertyChanged(nameof(IsToolbarVisible));
                    RaisePropertyChanged(nameof(IsSearchTileVisible));
                    RaisePropertyChanged(nameof(IsTileMenuVisible));
                    RaisePropertyChanged(nameof(IsHideKeyboardButtonVisible));
                    RaisePropertyChanged(nameof(IsCloseToolbarVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemCategoriesVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemDivisionsVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemSearchVisible));
                }
            }
        }

        public bool IsPageWider
        {
            get => isPageWider;
            set
            {
                if (isPageWider != value)
                {
                    // Switches between the wide layout, where both parts are side by side, and the
                    // narrow layout, where only one part is shown; IsPageWider itself is notified
                    // last.
                    isPageWider = value;
                    RaisePropertyChanged(nameof(GridSeparatorWidth));
                    RaisePropertyChanged(nameof(RightPartWidth));
                    RaisePropertyChanged(nameof(LeftPartWidth));
                    RaisePropertyChanged(nameof(IsStockItemsButtonsVisible));
                    RaisePropertyChanged(nameof(IsLeftPartVisible));
                    RaisePropertyChanged(nameof(IsToolbarVisible));
                    RaisePropertyChanged(nameof(IsDocumentItemsViewVisible));
                    RaisePropertyChanged(nameof(IsPageWider));
                }
            }
        }

        /// <summary>
        /// The 8-unit separator exists only in the wide layout.
        /// </summary>
        public GridLength GridSeparatorWidth => IsPageWider ? (GridLength)8 : (GridLength)0;

        /// <summary>
        /// Wide layout gives the document items part a fixed 350 units. In the narrow layout it
        /// takes all space when the items window is open and none when it is closed, the opposite
        /// of LeftPartWidth, so exactly one part is shown.
        /// </summary>
        public GridLength RightPartWidth
        {
            get
            {
                if (IsPageWider)
                    return (GridLength)350;

                return IsDocumentItemsWindowOpened ? GridLength.Star : (GridLength)0;
            }
        }

        /// <summary>
        /// Wide layout lets the left part take all remaining space beside the 350-unit right part.
        /// </summary>
        public GridLength LeftPartWidth
        {
            get
            {
                if (IsPageWider)
                    return GridLength.Star;

                return IsDocumentItemsWindowOpened ? (GridLength)0 : GridLength.Star;
            }
        }

        public bool IsInToolbarSpaceForWarehouseRadiobuttons
        {
            get => isInToolbarSpaceForWarehouseRadiobuttons;
            set
            {
                if (isInToolbarSpaceForWarehouseRadiobuttons != value)
                {
                    isInToolbarSpaceForWarehouseRadiobuttons = value;
                    RaisePropertyChanged(nameof(IsInToolbarSpaceForWarehouseRadiobuttons));
                    RaisePropertyChanged(nameof(IsToolbarItemCategoriesVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemDivisionsVisible));
                    // IsWarehouseRadioVisible depends on this flag and on Categories, so it is
                    // notified here too.
                    RaisePropertyChanged(nameof(IsWarehouseRadioVisible));
                }
            }
        }

        public bool IsWarehouseRadioVisible => Categories != null && Categories.Any() && IsInToolbarSpaceForWarehouseRadiobuttons;

        public int TileFinalWidth
        {
            get => tileFinalWidth;
            set
            {
                if (tileFinalWidth != value)
                {
                    tileFinalWidth = value;
                    RaisePropertyChanged(nameof(TileFinalWidth));
                }
            }
        }

        public TileColorPalette TileColor
        {
            get => tileColor;
            set
            {
                if (!tileColor.Equals(value))
                {
                    tileColor = value;
                    RaisePropertyChanged(nameof(TileColor));
                }
            }
        }

        /// <summary>
        /// The tile menu is hidden while the camera scanner is shown and when no stock item is
        /// available. With items available, a tall page shows it; a short page hides it in Search
        /// mode and otherwise only while the keyboard is shown. Example: items available, short
        /// page, Category tiles, keyboard open gives false; the same with a tall page gives true.
        /// </summary>
        public bool IsTileMenuVisible
        {
            get
            {
                var visible = !IsCameraScannerVisible;

                if (AvailableStockItemsCount != 0)
                {
                    if (!IsPageHigher && ActualTilesType == TilesType.Search)
                        visible = false;
                    else
                    {
                        if (!IsPageHigher)
                            visible = visible && !IsKeyboardVisible;
                    }
                }
                else
                    visible = false;

                return visible;
            }
        }

        /// <summary>
        /// Toolbar items appear only on a short page, with the items window closed and at least one
        /// stock item available.
        /// </summary>
        private bool IsToolbarItemVisible => !IsPageHigher && !IsDocumentItemsWindowOpened && AvailableStockItemsCount != 0;

        /// <summary>
        /// Categories also require a non-empty category list; divisions below have no such check.
        /// </summary>
        public bool IsToolbarItemCategoriesVisible => Categories != null && Categories.Any()
                                                                          && IsToolbarItemWarehouseVisible(TilesType.WarehouseCategory);

        public bool IsToolbarItemDivisionsVisible => IsToolbarItemWarehouseVisible(TilesType.WarehouseDivision);

        public IWarehouse SingleRootCategoryWithoutStockItems { get; set; }
        public IWarehouse SingleRootDivisionWithoutStockItems { get; set; }

        /// <summary>
        /// Chooses the root for the current tile type; Search and any other type give null.
        /// </summary>
        public IWarehouse SingleRootWarehouseWithoutStockItems => ActualTilesType switch
        {
            TilesType.WarehouseCategory => SingleRootCategoryWithoutStockItems,
            TilesType.WarehouseDivision => SingleRootDivisionWithoutStockItems,
            _ => null
        };

        /// <summary>
        /// Hidden whenever toolbar items in general are hidden. Otherwise the converter's result
        /// for ActualTilesType with TilesType.Search as parameter decides, and a non-bool result
        /// would make the cast throw.
        /// </summary>
        public bool IsToolbarItemSearchVisible
        {
            get
            {
                if (!IsToolbarItemVisible)
                    return false;

                var tilesTypeToBooleanConverter = new TilesTypeToBooleanConverter();
                return (bool) tilesTypeToBooleanConverter.Convert(ActualTilesType, typeof(bool), TilesType.Search, CultureInfo.CurrentCulture);
            }
        }

        public IEnumerable<SellingPrice> SellingPrices { get; set; }

        /// <summary>
        /// False for both a null and an empty list.
        /// </summary>
        public bool ExistSellingPrice => SellingPrices != null && SellingPrices.Any();

        private int DelayedDocumentsCount
        {
            get => delayedDocumentsCount;
            set
            {
                // Only IsToolbarListDelayedDocumentVisible depends on the count, so it alone is
                // notified.
                if (delayedDocumentsCount != value)
                {
                    delayedDocumentsCount = value;
                    RaisePropertyChanged(nameof(IsToolbarListDelayedDocumentVisible));
                }
            }
        }

        /// <summary>
        /// Shown only while the create button is hidden, so at most one of these two buttons is
        /// visible.
        /// </summary>
        public bool IsToolbarListDelayedDocumentVisible => DelayedDocumentsCount > 0 && !IsToolbarCreateDelayedDocumentVisible;

        /// <summary>
        /// A document with a partner or at least one item can be parked, but only when
        /// Settings.DelayedDocumentSecured is true.
        /// </summary>
        public bool IsToolbarCreateDelayedDocumentVisible => Document != null && (Document.BusinessPartnerId != null || Document.Items.Any())
                                                                               && Settings.DelayedDocumentSecured;

        /// <summary>
        /// Deposits and withdrawals are offered only on an empty document, and then when either the
        /// setting allows them or the company syncs with MPohoda.
        /// </summary>
        public bool IsToolbarDepositWithdrawalVisible => Document != null
                                                         && !Document.Items.Any()
                                                         && (Settings.DepositsWithdrawalsSecured || CompanyCacheProvider.Settings?.SyncType == SyncTypeEnum.MPohoda);

        public bool IsPaymentProcessing
        {
            get => isPaymentProcessing;
            set
            {
                if (isPaymentProcessing != value)
                {
                    isPaymentProcessing = value;
                    RaisePropertyChanged(nameof(IsPaymentProcessing));
                }
            }
        }

        /// <summary>
        /// Read-only; set once in the constructor.
        /// </summary>
        private PaymentMethod SaleVoucherDefaultPaymentMethod { get; }

        public bool IsSellingPricesPickerEnabled => Settings.ChangePriceSecured;

        public bool AreTextItemsEnabled => Settings.TextItemsSecured;

        private bool IsDepositOrWithdrawalPageOpened { get; set; }

        /// <summary>
        /// Created on first read and then reused.
        /// </summary>
        private List<DocumentItem> AddedStockItemChilds => addedStockItemChilds ?? (addedStockItemChilds = new List<DocumentItem>());

        /// <summary>
        /// The read-only user service is resolved on every read, not stored.
        /// </summary>
        private bool IsEditable => !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;

        public CashBoxPageViewModel(INavigationService navigationService, WarehouseCategoryRepository warehouseCategoryRepository,
            StockItemToWarehouseCategoryRepository stockItemToWarehouseCategoryRepository, StockItemSellingPriceRepository stockItemSellingPriceRepository,
            SellingPriceRepository sellingPriceRepository, DelayedDocumentRepository delayedDocumentRepository, StockItemRepository stockItemRepository)
        {
            // Cached printer settings are deleted before anything else runs.
            SelectedPrinterSettingsCache.DeleteCachedSettings();

            NavigationService = navigationService;
            StockItemService = ContainerProvider.Resolve<StockItemService>();
            WarehouseCategoryRepository = warehouseCategoryRepository;
            StockItemToWarehouseCategoryRepository = stockItemToWarehouseCategoryRepository;
            StockItemSellingPriceRepository = stockItemSellingPriceRepository;
            SellingPriceRepository = sellingPriceRepository;
            DelayedDocumentRepository = delayedDocumentRepository;
            StockItemRepository = stockItemRepository;

            Settings = CompanyCacheProvider.Settings;
            // The shared Settings object keeps a reference to this instance through the handler
            // until it is detached.
            Settings.PropertyChanged += OnSettingsPropertyChanged;

            // All commands are created before any setter below runs; the IsBusy setter
            // dereferences five of them.
            AddNewDocumentItemCommand = new DelegateCommand(ExecuteAddNewDocumentItem);
            SelectBusinessPartnerCommand = new AsyncDelegateCommand(ExecuteSelectBusinessPartner, CanExecuteSelectBusinessPartner);
            SelectWarehouseCommand = new DelegateCommand<IWarehouse>(ExecuteSelectWarehouse, CanExecuteSelectWarehouseCommand);
            UnselectWarehouseCommand = new DelegateCommand(ExecuteUnselectWarehouse, CanExecuteUnselectWarehouseCommand);
            OpenDocumentItemsWindowCommand = new DelegateCommand(ExecuteOpenDocumentItemsWindow, CanExecuteOpenDocumentItemsWindowCommand);
            CloseDocumentItemsWindowCommand = new DelegateCommand(ExecuteCloseDocumentItemsWindow, CanExecuteCloseDocumentItemsWindowCommand);
            DocumentPrintPreviewCommand = new AsyncDelegateCommand(ExecuteDocumentPrintPreview, CanExecuteDocumentPrintPreview);
            DeleteDocumentCommand = new DelegateCommand(ExecuteDeleteDocument, CanExecuteDeleteDocumentCommand);
            ShowWarehouseDivisionCommand = new DelegateCommand(ExecuteShowWarehouseDivision, CanExecuteShowWarehouseDivisionCommand);
            ShowWarehouseCategoryCommand = new DelegateCommand(ExecuteShowWarehouseCategory, CanExecuteShowWarehouseCategoryCommand);
            ShowSearchCommand = new DelegateCommand(ExecuteShowSearchCommand, CanExecuteShowSearchCommand);
            ChangeEetStateCommand = new DelegateCommand(ExecuteChangeEetState, CanExecuteChangeEetState);
            FilterStockItemsCommand = new DelegateCommand(ExecuteFilterStockItems, CanExecuteFilterStockItems);
            ShowHideKeyboardCommand = new DelegateCommand(ExecuteShowHideKeyboard, CanExecuteShowHideKeyboardCommand);
            CloseToolbarCommand = new DelegateCommand(ExecuteCloseToolbar, CanExecuteCloseToolbarCommand);
            ActualizeReservedQuantitiesCommand = new DelegateCommand(ExecuteActualizeReservedQuantities, CanExecuteActualizeReservedQuantitiesCommand);

            // SellingPrices is filled before InitializeForm runs, so anything reading it during
            // initialisation sees the loaded list.
            SaleVoucherDefaultPaymentMethod = GetSaleVoucherDefaultPaymentMethod();
            SellingPrices = SellingPriceRepository.GetValidAndInCzCurrencyOrdered();

            InitializeForm(true);

            VatRatesList = Lists.VatRates();
            // The integer ids of the VAT rate list, in the same order.
            VatRatesIdentifiers = VatRatesList.Select(vr => (Int32) vr.Id).ToList();

            Categories = WarehouseCategoryRepository.GetAll();

            // Id of the category whose PhId is 0, excluding deleted records; Guid.Empty when there
            // is none.
            ZeroCategoryId = WarehouseCategoryRepository.GetByPhId(0, DeletedRecord.Without)?.Id ?? Guid.Empty;
            // The whole stock-item-to-category link table is read into memory once here.
            StockItemsToCategories = StockItemToWarehouseCategoryRepository.GetQuery().ToList();
            SingleRootCategoryWithoutStockItems = GetSingleRootCategoryWithoutStockItems(Categories.ToList(), StockItemsToCategories.ToList());

            // Both single-root values are computed before SetTilesType runs.
            SingleRootDivisionWithoutStockItems = GetSingleRootDivisionWithoutStockItems(Divisions);

            SetTilesType();

            // The menu is built before the saved warehouse is looked up in it below.
            MenuWarehouses = GetMenuWarehouses();

            IsKeyboardVisible = false;

            var selectedSearchTypeId = ApplicationProperty.GetPropertyValue<int>(nameof(SelectedSearchType));
            // A search type that was never saved gives null, and the screen then starts with a
            // search by code.
            SelectedSearchType = selectedSearchTypeId == null ? SearchType.Code : (SearchType) selectedSearchTypeId;

            // Wraps the current Document and ItemCounter as they stand after InitializeForm.
            DelayedDocument = new DelayedDocument(Document, ItemCounter);

            var selectedWarehouseId = ApplicationProperty.GetPropertyValue<Guid>(nameof(SelectedWarehouseId));
            if (selectedWarehouseId != null)
            {
                // SingleOrDefault throws if two menu warehouses share the saved id.
                SelectedWarehouse = MenuWarehouses.SingleOrDefault(w => w.Id.Equals(selectedWarehouseId.Value));
                if (SelectedWarehouse == null)
                {
                    // A saved id not found among the menu warehouses is cleared, so it is not
                    // looked up again next time.
                    ApplicationProperty.SavePropertyValue(nameof(SelectedWarehouseId), null);
                }
            }

            SearchTypesList = Lists.SearchTypes();

            SetToolbarRadioButtonIcon();

            // Tokens from the event subscriptions are kept in fields.
            setSellingPriceFinishedToken = EventSystem.Subscribe<SetSellingPriceEvent, bool>(SetSellingPrice);
            keyboardListenerToken = EventSystem.Subscribe<KeyboardListenerEvent, AcceptedHardwareKeyboardCharactersEnum>(OnKeyboardInputChanged);
            // The handler is async void, so the publisher does not wait for the scanned item to be
            // added.
            barcodeScannerToken = EventSystem.Subscribe<BarcodeScannerDataListenerEvent, string>(async void (input) => await OnBarcodeScanned(input));
            SetDelayedDocumentsCount();
            // Runs on the thread pool without being awaited, so the constructor returns before the
            // usable stock item count is known.
            Task.Run(async () => await GetUsableStockItemsCount());
        }

        /// <summary>
        /// Scans are ignored while this view model is not visible or when the input is blank;
        /// otherwise the item is added on the main thread, where the bound state lives.
        /// </summary>
        private async Task OnBarcodeScanned(string input)
        {
            if (!this.IsViewModelVisible() || input.IsNullOrWhiteSpace())
            {
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await AddItemFromScanner(input);
            });
        }

        /// <summary>
        /// Special keys map to actions (long-press add creates a text item, Enter processes
        /// payment, Delete deletes the document), each only when its CanExecute allows. Default is
        /// ignored, and any other key is stored in HardwareKeyboardInput.
        /// </summary>
        private void OnKeyboardInputChanged(AcceptedHardwareKeyboardCharactersEnum input)
        {
            if (!this.IsViewModelVisible())
            {
                return;
            }

            switch (input)
            {
                case AcceptedHardwareKeyboardCharactersEnum.LongPressAdd:
                    if (CanExecuteCreateAndEditTextDocumentItemCommand(GetDocumentItemFunc))
                        ExecuteCreateAndEditTextDocumentItem(GetDocumentItemFunc);
                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Enter:
                    if (CanExecuteProcessPayment())
                        ExecuteProcessPayment();
                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Delete:
                    if (CanExecuteDeleteDocumentCommand())
                        ExecuteDeleteDocument();
                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Default:
                    break;
                default:
                    HardwareKeyboardInput = input;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the current Document from a parked document found by id. The sale's EET status,
        /// selling price, item counter, partner, account and note come back with it, and the parked
        /// record is deleted so it is no longer listed. An unknown id leaves Document unchanged,
        /// but the total price text and item description are still reset.
        /// </summary>
        private async Task SetDocumentFromDelayedDocument(Guid finishedDelayedDocumentId)
        {
            DelayedDocument delayedDocument = DelayedDocumentRepository.Get(finishedDelayedDocumentId);
            if (delayedDocument != null)
            {
                Document = new Document(delayedDocument)
                {
                    EetStatus = GetEetStatusFromDelayedDocument(delayedDocument)
                };

                // Unsupported EET item types are stripped before the items are first saved to
                // application properties.
                ResolveUnsupportedEetItemTypes(Document.Items);
                SaveDocItemsToAppProperty();

                DelayedDocument.SetDelayedDocument(Document, delayedDocument.SellingPriceId, delayedDocument.ItemCounter, delayedDocument.Account);

                // The parked price list is reused only if it is still among the valid selling
                // prices. Otherwise the default is selected, and a notification is shown when that
                // default differs from the parked one.
                if (SellingPrices != null && SellingPrices.Select(i => i.Id).Contains(delayedDocument.SellingPriceId))
                {
                    SelectedSellingPriceId = delayedDocument.SellingPriceId;
                }
                else
                {
                    SetDefaultSellingPriceId();
                    if (SelectedSellingPriceId != delayedDocument.SellingPriceId)
                    {
                        DependencyService.Get<IDialogService>().ShowNotification(Strings.SellingPriceWasChanged);
                    }
                }

                ItemCounter = delayedDocument.ItemCounter;
                // The counter is restored before the record is deleted; the delete is what takes
                // the document out of the parked list.
                DelayedDocumentRepository.Delete(finishedDelayedDocumentId);

                ActualizeReservedQuantities();

                // Recounts parked documents after the delete, which updates the toolbar list
                // button.
                SetDelayedDocumentsCount();

                SaveDocItemsToAppProperty();

                // A null or Guid.Empty partner id counts as no partner; otherwise a partner is
                // rebuilt from the document's address and contact fields and stored as JSON under
                // "BusinessPartner".
                if (Document.BusinessPartnerId != null && Document.BusinessPartnerId != Guid.Empty)
                {
                    var businessPartner = new BusinessPartner
                    {
                        Id = (Guid) Document.BusinessPartnerId,
                        Name = Document.Name,
                        CompanyName = Document.CompanyName,
                        Division = Document.Division,
                        City = Document.City,
                        Street = Document.Street,
                        Zip = Document.Zip,
                        Country = Document.Country,
                        IdentificationNumber = Document.IdentificationNumber,
                        TaxIdentificationNumber = Document.TaxIdentificationNumber,
                        Email = Document.Email,
                        Phone = Document.Phone,
                        MobilePhone = Document.MobilePhone,
                        Fax = Document.Fax
                    };

                    await ApplicationProperty.SavePropertyValueAsync("BusinessPartner", JsonConvert.SerializeObject(businessPartner));
                }

                // Account and internal note are saved for every restored document, whether or not
                // it has a partner.
                await ApplicationProperty.SavePropertyValueAsync("DelayedDocumentAccount", delayedDocument.Account);
                await ApplicationProperty.SavePropertyValueAsync("DocumentInternalNote", delayedDocument.InternalNote);
            }
            // Runs even when no parked document was found: "Subtotal" when the current Document
            // has items, "New purchase" text otherwise.
            TextTotalPrice = Document.Items != null && Document.Items.Any() ? Strings.Subtotal : Strings.NewPurchase;

            ClearLastUsedDocumentItemDescription();
        }

        /// <summary>
        /// Removes unsupported EET item types from each item and shows one warning, however many
        /// items or types were affected.
        /// </summary>
        private void ResolveUnsupportedEetItemTypes(IEnumerable<DocumentItem> documentItems)
        {
            HashSet<EetItemType> removedEetItemTypes = new HashSet<EetItemType>();
            foreach (DocumentItem documentItem in documentItems)
            {
                EetItemType? removedEetItemType = documentItem.RemoveUnsupportedEetItemType();
                if (removedEetItemType.HasValue)
                {
                    removedEetItemTypes.Add(removedEetItemType.Value);
                }
            }

            if (removedEetItemTypes.Any())
            {
                ShowRemovedEetItemTypesWarning();
            }
        }

        /// <summary>
        /// Every item is checked, not just until the first change; one warning is shown if any
        /// item's VAT rate was set to zero because its EET item type requires it.
        /// </summary>
        private void ResolveVatRateRequiredByEetItemType(IEnumerable<DocumentItem> documentItems)
        {
            bool vartRateChanged = false;
            foreach (DocumentItem documentItem in documentItems)
            {
                if (documentItem.SetZeroVatRateIfRequeiredByEetItemType())
                {
                    vartRateChanged = true;
                }
            }

            if (vartRateChanged)
            {
                ShowChangedVatRateWarning();
            }
        }

        /// <summary>
        /// Passes this warning kind's own pending list along with its message.
        /// </summary>
        private void ShowRemovedEetItemTypesWarning()
        {
            ShowDocumentItemPropertyChangeWarning(pendingRemovedEetItemTypesWarnings,
                Strings.RemovedEetItemTypesWarning);
        }

        /// <summary>
        /// Uses the VAT-rate pending list, separate from the removed-EET-types list.
        /// </summary>
        private void ShowChangedVatRateWarning()
        {
            ShowDocumentItemPropertyChangeWarning(pendingChangedVatRateWarnings,
                Strings.ChangedVatRateWarning);
        }
    }
}
