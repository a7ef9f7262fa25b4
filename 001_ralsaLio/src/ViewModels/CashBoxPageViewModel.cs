/*
 * Holds the state behind a cash register screen: the open sale document, a tile grid of stock
 * items grouped by warehouse category or division, an on-screen keyboard and a camera scanner.
 * Assigning Document subscribes to that document's change events and recalculates its items.
 * Changes to the tile type, the selected warehouse or any visibility flag raise a cascade of
 * PropertyChanged notifications for the derived Is...Visible properties the page binds to. The
 * measured width and height of the tile collection view set the column count and how many stock
 * items are requested per batch. The tile type, selected warehouse id and item counter are written
 * through ApplicationProperty.SavePropertyValue whenever they change.
 */
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ralsaLio.AppProperties;
using ralsaLio.Controls;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Scanners;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using ralsaLio.Utils.Extensions;
using Prism.Commands;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using System.Runtime.CompilerServices;
using ralsaLio.Models.Documents;
using ralsaLio.Services;
using ralsaLio.Services.Scanner;
using Prism.Navigation;
using Xamarin.Forms;
using ZXing;

namespace ralsaLio.ViewModels
{
    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        /// <summary>
        /// Backing field for Document. While it is null, reading Document calls
        /// InitializeForm(false) first.
        /// </summary>
        private Document document;
        private TilesType actualTilesType;
        /// <summary>
        /// Cache filled on first read of DocumentCalculationService.
        /// </summary>
        private DocumentCalculationService documentCalculationService;
        private bool areCategoriesSelected;
        private bool areDivisionsSelected;
        private int availableStockItemsCount;
        /// <summary>
        /// Batch size that ItemsToLoadCount falls back to until a positive view height has been
        /// measured.
        /// </summary>
        private const int InitialLoadCount = 100;
        private bool isLoadingInProgress;
        /// <summary>
        /// Measured size of the tile collection view. The setters accept only positive values that
        /// differ from the stored one.
        /// </summary>
        private double tileItemsCollectionViewWidth;
        private double tileItemsCollectionViewHeight;
        private List<WarehouseDivision> divisions;
        private IWarehouse selectedWarehouse;
        private IEnumerable<IWarehouse> menuWarehouses;
        private IEnumerable<StockItemSimple> filteredStockItems;
        private CashBoxStockItemCollection stockItemsToShow;
        private List<int> vatRatesIdentifiers;
        private DocumentItem newDocumentItem;
        /// <summary>
        /// Mirrors a persisted counter. The ItemCounter setter saves every changed value.
        /// </summary>
        private int itemCounter;
        private AcceptedHardwareKeyboardCharactersEnum hardwareKeyboardInput;
        private string keyboardInput;
        private bool isKeyboardVisible;
        private KeyboardOrientation keyboardOrientation;
        private bool isDocumentItemsWindowOpened;
        private CameraScanner cameraScanner;
        private bool isCameraScannerAnalyzing;
        private bool isCameraScannerVisible;
        private bool isKeyboardInputVisible;
        private bool isRecentlyAddedDocumentItemVisible;
        private bool isTotalPriceTemporarilyHidden;
        private string lastUsedDocumentItemText;
        private bool isLastUsedDocumentItemTextHighlighted;
        private string lastUsedDocumentItemPrice;
        private string lastUsedDocumentItemName;
        private bool isBusy;
        private string busyMessage;
        private string textTotalPrice;
        /// <summary>
        /// While this is zero and loading runs, the "loading" text is shown in place of the grid.
        /// </summary>
        private int currentlyLoadedStockItemsCount;
        private bool isPageHigher;
        private bool isPageWider;

        public INavigationService NavigationService { get; }

        protected readonly StockItemService StockItemService = new StockItemService();

        private IDocumentAppPropertiesService documentAppPropertiesService;

        /// <summary>
        /// Resolved from the container on first access, then reused for the life of this view
        /// model.
        /// </summary>
        public IDocumentAppPropertiesService DocumentAppPropertiesService => documentAppPropertiesService ?? (documentAppPropertiesService = ContainerProvider.Resolve<IDocumentAppPropertiesService>());

        /// <summary>
        /// Field initializers run before the constructor body, so every instance resolves its own
        /// repository references at construction.
        /// </summary>
        protected readonly WarehouseCategoryRepository WarehouseCategoryRepository = ContainerProvider.Resolve<WarehouseCategoryRepository>();

        protected readonly StockItemToWarehouseCategoryRepository StockItemToWarehouseCategoryRepository = ContainerProvider.Resolve<StockItemToWarehouseCategoryRepository>();

        protected readonly StockItemRepository StockItemRepository = ContainerProvider.Resolve<StockItemRepository>();

        protected readonly SellingPriceRepository SellingPriceRepository = ContainerProvider.Resolve<SellingPriceRepository>();

        protected readonly StockItemSellingPriceRepository StockItemSellingPriceRepository = ContainerProvider.Resolve<StockItemSellingPriceRepository>();

        protected readonly DelayedDocumentRepository DelayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>();

        /// <summary>
        /// The document being edited. Reading it never hands out an uninitialized field without
        /// first trying InitializeForm, and assigning it rewires change tracking for the new
        /// document.
        /// </summary>
        public Document Document
        {
            get
            {
                // Lazy initialization: the first read before any document was set builds the form
                // and its document.
                if (document == null)
                {
                    InitializeForm(false);
                }
                return document;
            }
            set
            {
                // Assigning the same reference is a no-op, so event handlers are not attached to
                // the same document a second time.
                if (document == value)
                {                    
                    return;
                }
                document = value;

                // Runs after the field is replaced, so it works on the newly assigned document (or
                // on null).
                ActualizeCurrentDocumentQuantities();

                // The cache reset comes before RecalculateDocumentItems below, so the
                // recalculation follows the reset rather than preceding it.
                ClearCachedDocumentCalculationServiceProviderInstance();

                // A null document gets no handlers or recalculation, but the notifications below
                // still fire so bound views update to the empty state.
                if (document != null)
                {
                    RecalculateDocumentItems(document);
                    SetVatCalculationMethodToDocument(document);

                    AddToChildClearInstances(document);
                    // These subscriptions route item list changes and document property changes
                    // into OnDocumentItemsCollectionChanged and OnDocumentPropertyChanged.
                    document.Items.CollectionChanged += OnDocumentItemsCollectionChanged;
                    document.PropertyChanged += OnDocumentPropertyChanged;
                }
                // Each listed property is derived from Document, so each must be re-read by
                // bindings after a swap.
                RaisePropertyChanged(nameof(Document));
                RaisePropertyChanged(nameof(IsSendToEetIcon));
                RaisePropertyChanged(nameof(BusinessPartnerIconName));
                RaisePropertyChanged(nameof(IsBusinessPartnerSelected));
                RaisePropertyChanged(nameof(IsToolbarCreateDelayedDocumentVisible));
                RaisePropertyChanged(nameof(IsToolbarListDelayedDocumentVisible));
                RaisePropertyChanged(nameof(IsToolbarDepositWithdrawalVisible));
            }
        }

        private DelayedDocument DelayedDocument { get; set; }

        /// <summary>
        /// Built by CreateDocumentCalculationServiceForCurrentDocument on first use and then reused
        /// until documentCalculationService is set back to null.
        /// </summary>
        private DocumentCalculationService DocumentCalculationService => documentCalculationService ?? (documentCalculationService = CreateDocumentCalculationServiceForCurrentDocument());

        /// <summary>
        /// Current tile mode. Search is treated as transient: it is neither persisted nor recorded
        /// in PreviousTilesType, and it does not rebuild the warehouse menu.
        /// </summary>
        public TilesType ActualTilesType
        {
            get { return actualTilesType; }
            set
            {
                if (actualTilesType != value)
                {
                    actualTilesType = value;
                    if (ActualTilesType != TilesType.Search)
                    {
                        // Stored as its integer value under the property's own name.
                        ApplicationProperty.SavePropertyValue(nameof(ActualTilesType), (int)value, true);
                    }
                    RaisePropertyChanged(nameof(ActualTilesType));
                    // Any mode switch requests the keyboard hidden. The IsKeyboardVisible setter
                    // may still keep it shown when no stock items are available.
                    IsKeyboardVisible = false;
                    if (value != TilesType.Search)
                    {
                        PreviousTilesType = value;
                        RaisePropertyChanged(nameof(SingleRootWarehouseWithoutStockItems));
                        RaisePropertyChanged(nameof(Warehouses));
                        // Warehouses depends on the tile mode, so the menu is rebuilt from it
                        // after a non-search switch.
                        MenuWarehouses = GetMenuWarehouses();
                    }
                    RaisePropertyChanged(nameof(IsSearchTileVisible));
                    RaisePropertyChanged(nameof(IsTileMenuVisible));
                    RaisePropertyChanged(nameof(IsToolbarVisible));
                    RaisePropertyChanged(nameof(IsHideKeyboardButtonVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemCategoriesVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemDivisionsVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemSearchVisible));
                    RaisePropertyChanged(nameof(IsCloseToolbarVisible));
                }
            }
        }

        public bool AreCategoriesSelected
        {
            get { return areCategoriesSelected; }
            set
            {
                if (areCategoriesSelected != value)
                {
                    areCategoriesSelected = value;
                    RaisePropertyChanged(nameof(AreCategoriesSelected));
                }
            }
        }

        public bool AreDivisionsSelected
        {
            get { return areDivisionsSelected; }
            set
            {
                if (areDivisionsSelected != value)
                {
                    areDivisionsSelected = value;
                    RaisePropertyChanged(nameof(AreDivisionsSelected));
                }
            }
        }

        /// <summary>
        /// Last non-search tile mode. Only the ActualTilesType setter assigns it here.
        /// </summary>
        private TilesType PreviousTilesType { get; set; }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (Search mode and neither
        /// keyboard nor camera shown) or toolbar hidden. Whenever IsToolbarVisible is false the
        /// search tile is shown regardless of mode.
        /// </summary>
        public bool IsSearchTileVisible => ActualTilesType == TilesType.Search && !IsKeyboardVisible && !IsCameraScannerVisible || !IsToolbarVisible;

        public int AvailableStockItemsCount
        {
            get { return availableStockItemsCount; }
            set
            {
                if (availableStockItemsCount != value)
                {
                    availableStockItemsCount = value;
                    RaisePropertyChanged(nameof(AvailableStockItemsCount));
                    RaisePropertyChanged(nameof(IsTileMenuVisible));
                    RaisePropertyChanged(nameof(IsHideKeyboardButtonVisible));
                    RaisePropertyChanged(nameof(IsToolbarVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemCategoriesVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemDivisionsVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemSearchVisible));
                    RaisePropertyChanged(nameof(IsCloseToolbarVisible));
                    RaisePropertyChanged(nameof(IsLabelNoRecordsVisible));
                    RaisePropertyChanged(nameof(LabelNoRecordsText));
                }
            }
        }

        /// <summary>
        /// One unit narrower than cashBoxTileItemOptimalWidth.
        /// </summary>
        private double CashBoxTileItemOptimalWidth => cashBoxTileItemOptimalWidth - 1;

        /// <summary>
        /// Toggled around stock item loading. The setter notifies the labels that depend on it, and
        /// only when the value actually changes.
        /// </summary>
        private bool IsLoadingInProgress
        {
            get { return isLoadingInProgress; }
            set
            {
                if (isLoadingInProgress == value)
                    return;

                isLoadingInProgress = value;

                RaisePropertyChanged(nameof(IsLabelNoRecordsVisible));
                RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
                RaisePropertyChanged(nameof(IsLoadingInProgress));
            }
        }

        /// <summary>
        /// True only for the very first batch: once any item is loaded, or the keyboard or camera
        /// covers the grid, the text stays hidden.
        /// </summary>
        public bool IsLoadingInProgressTextVisible => IsLoadingInProgress && !IsKeyboardVisible && !IsCameraScannerVisible && CurrentlyLoadedStockItemsCount == 0;

        /// <summary>
        /// Asks for about three screens of tiles. The visible rows are height / ActualColumnWidth,
        /// which treats a tile as being as tall as a column is wide. For example, height 600,
        /// ActualColumnWidth 150 and 4 columns give 600/150 = 4 rows, 4 × 4 = 16 tiles, × 3 = 48.
        /// Before height is known, 100 is used.
        /// </summary>
        public int ItemsToLoadCount => TileItemsCollectionViewHeight <= 0 ? InitialLoadCount : (int)Math.Round(3d * (TileItemsCollectionViewColumnCount * (TileItemsCollectionViewHeight / ActualColumnWidth)));

        /// <summary>
        /// Integer one third of the batch, about one screen: 48 gives 16, and the fallback 100
        /// gives 33.
        /// </summary>
        public int RemainingItemsThreshold => ItemsToLoadCount / 3;

        /// <summary>
        /// Every accepted width recomputes the column count through CalculateColumnCount. Zero,
        /// negative or unchanged widths are dropped.
        /// </summary>
        public double TileItemsCollectionViewWidth
        {
            get { return tileItemsCollectionViewWidth; }
            set
            {
                if (tileItemsCollectionViewWidth.Equals(value) || value <= 0)
                    return;

                tileItemsCollectionViewWidth = value;

                CalculateColumnCount();

                RaisePropertyChanged(nameof(TileItemsCollectionViewWidth));
            }
        }

        /// <summary>
        /// The height feeds ItemsToLoadCount, but this setter does not notify ItemsToLoadCount
        /// itself. Only a column count change does.
        /// </summary>
        public double TileItemsCollectionViewHeight
        {
            get { return tileItemsCollectionViewHeight; }
            set
            {
                if (tileItemsCollectionViewHeight.Equals(value) || value <= 0)
                    return;

                tileItemsCollectionViewHeight = value;

                RaisePropertyChanged(nameof(TileItemsCollectionViewHeight));
            }
        }

        /// <summary>
        /// Non-positive requests are ignored. The value passes through ChangeColumnCountIfNeeded
        /// before the equality check, so a request that adjusts back to the current count raises
        /// nothing.
        /// </summary>
        public int TileItemsCollectionViewColumnCount
        {
            get => tileItemsCollectionViewColumnCount;
            set
            {
                if (value <= 0)
                    return;

                value = ChangeColumnCountIfNeeded(value);

                if (tileItemsCollectionViewColumnCount == value)
                    return;

                tileItemsCollectionViewColumnCount = value;

                // Column width, batch size and threshold all derive from the column count, so they
                // are re-announced together.
                RaisePropertyChanged(nameof(ActualColumnWidth));
                RaisePropertyChanged(nameof(ItemsToLoadCount));
                RaisePropertyChanged(nameof(RemainingItemsThreshold));
                RaisePropertyChanged(nameof(TileItemsCollectionViewColumnCount));
            }
        }

        /// <summary>
        /// Get-only auto property, so it can only be assigned in a constructor or initializer.
        /// </summary>
        private IEnumerable<WarehouseCategory> Categories { get; }

        private Guid ZeroCategoryId { get; }

        /// <summary>
        /// Loaded once from the repository in its stored order, then cached for the life of this
        /// view model.
        /// </summary>
        private List<WarehouseDivision> Divisions => divisions ?? (divisions = ContainerProvider.Resolve<WarehouseDivisionRepository>().GetAllOrdered());

        /// <summary>
        /// Builds a new list on every read, typed as IWarehouse so categories and divisions can
        /// share one menu. Any mode other than the two warehouse modes, Search included, yields an
        /// empty list.
        /// </summary>
        public IEnumerable<IWarehouse> Warehouses
        {
            get
            {
                if (ActualTilesType == TilesType.WarehouseCategory)
                {
                    var filteredWarehouseCategories = new List<IWarehouse>();
                    foreach (var category in Categories)
                    {
                        filteredWarehouseCategories.Add(category);
                    }
                    return filteredWarehouseCategories;
                }

                if (ActualTilesType == TilesType.WarehouseDivision)
                {
                    var filteredWarehouseDivisions = new List<IWarehouse>();
                    foreach (var division in Divisions)
                    {
                        filteredWarehouseDivisions.Add(division);
                    }
                    return filteredWarehouseDivisions;
                }

                return new List<IWarehouse>();
            }
        }

        /// <summary>
        /// Get-only, so it is set only during construction.
        /// </summary>
        private IEnumerable<StockItemToWarehouseCategory> StockItemsToCategories { get; }

        /// <summary>
        /// Selecting a warehouse saves its id, or null when cleared, rebuilds the menu and always
        /// drops the shown stock items. A non-null selection also closes the keyboard, clears the
        /// search filter and lifts the scanner block on loading.
        /// </summary>
        public IWarehouse SelectedWarehouse
        {
            get { return selectedWarehouse; }
            set
            {
                if (selectedWarehouse != value)
                {
                    selectedWarehouse = value;

                    // Persisted under a fixed key, with a null id when the selection is cleared.
                    ApplicationProperty.SavePropertyValue("SelectedWarehouseId", selectedWarehouse?.Id, true);

                    MenuWarehouses = GetMenuWarehouses();

                    RaisePropertyChanged(nameof(SelectedWarehouse));
                    RaisePropertyChanged(nameof(IsTextItemTileVisible));
                    RaisePropertyChanged(nameof(IsRootWarehouseTileVisible));

                    if (selectedWarehouse != null)
                    {
                        IsKeyboardVisible = false;
                        SearchFilter = null;
                        isStockItemLoadingBlockedByScanner = false;
                    }

                    // Passing null through the StockItemsToShow setter triggers ReloadStockItems
                    // once the first load has happened.
                    StockItemsToShow = null;
                }
            }
        }

        public bool IsTextItemTileVisible => SelectedWarehouse == null;
        public bool IsRootWarehouseTileVisible => SelectedWarehouse != null;

        /// <summary>
        /// Ancestors of the selected warehouse, root first. Starting from the selected item's
        /// parent it follows ParentId upward through Warehouses, then reverses. For C → B → A it
        /// collects [B, A] and returns [A, B].
        /// </summary>
        private IEnumerable<IWarehouse> ParentsOfSelectedWarehouse
        {
            get
            {
                var parents = new List<IWarehouse>();
                // SingleOrDefault throws if two warehouses share an id. A ParentId absent from
                // Warehouses ends the walk with a null parent.
                IWarehouse parent = SelectedWarehouse?.ParentId == null ? null : Warehouses.SingleOrDefault(w => w.Id == SelectedWarehouse.ParentId.Value);

                while (parent != null)
                {
                    parents.Add(parent);
                    parent = parent.ParentId == null ? null : Warehouses.SingleOrDefault(w => w.Id == parent.ParentId.Value);
                }

                // The walk collects nearest parent first, so reversing puts the root at the front.
                parents.Reverse();

                return parents;
            }
        }

        /// <summary>
        /// Both the old and new values are cast to IReadOnlyCollection before comparison, so a
        /// sequence that is not one reaches AreWarehouseCollectionsEqual as null. Notifications
        /// fire only when the comparer reports a difference.
        /// </summary>
        public IEnumerable<IWarehouse> MenuWarehouses
        {
            get => menuWarehouses;
            set
            {
                if (!AreWarehouseCollectionsEqual(menuWarehouses as IReadOnlyCollection<IWarehouse>, value as IReadOnlyCollection<IWarehouse>))
                {
                    menuWarehouses = value;
                    RaisePropertyChanged(nameof(MenuWarehouses));
                }
            }
        }

        /// <summary>
        /// Never null on read: an empty list is created and kept on first access.
        /// </summary>
        private IEnumerable<StockItemSimple> FilteredStockItems
        {
            get => filteredStockItems ?? (filteredStockItems = new List<StockItemSimple>());
            set { filteredStockItems = value; }
        }

        /// <summary>
        /// Never null on read. The setter has no equality check, so every assignment notifies.
        /// Assigning null after the first load starts a reload and leaves an empty collection for
        /// the next read.
        /// </summary>
        public CashBoxStockItemCollection StockItemsToShow
        {
            get => stockItemsToShow ?? (stockItemsToShow = new CashBoxStockItemCollection());
            set
            {
                stockItemsToShow = value;
                RaisePropertyChanged(nameof(StockItemsToShow));
                if (value == null && isAfterFirstLoad)
                {
                    ReloadStockItems();
                }
            }
        }

        public IEnumerable<ComboListItem> VatRatesList { get; set; }

        public List<int> VatRatesIdentifiers
        {
            get { return vatRatesIdentifiers; }
            set
            {
                vatRatesIdentifiers = value;
                RaisePropertyChanged(nameof(VatRatesIdentifiers));
            }
        }

        public DocumentItem NewDocumentItem
        {
            get { return newDocumentItem; }
            set
            {
                newDocumentItem = value;
                RaisePropertyChanged(nameof(NewDocumentItem));
            }
        }

        /// <summary>
        /// Every changed value is persisted immediately under the property's own name.
        /// </summary>
        public int ItemCounter
        {
            get { return itemCounter; }
            set
            {
                if (itemCounter != value)
                {
                    itemCounter = value;
                    ApplicationProperty.SavePropertyValue(nameof(ItemCounter), value, true);
                }
            }
        }

        /// <summary>
        /// Write-only binding target for the keyboard control. The getter always returns null, and
        /// only an output with a non-zero quantity becomes a document item.
        /// </summary>
        public KeyboardOutput KbOutput
        {
            get { return null; }
            set
            {
                if (value != null && value.Quantity != 0)
                {
                    AddNewDocumentItemFromKeyboardOutput(value);
                }
            }
        }

        /// <summary>
        /// Delegate slot for producing a document item.
        /// </summary>
        public Func<DocumentItem> GetDocumentItemFunc { get; set; }

        /// <summary>
        /// Another write-only binding sink. Non-blank text is shown as a warning dialog whose task
        /// is not awaited, so the setter returns at once.
        /// </summary>
        public string KeyboardValidationOutput
        {
            get { return null; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, value, Strings.Ok, null);
                }
            }
        }

        /// <summary>
        /// The same key arriving twice would be swallowed by change notification, so the value is
        /// first reset to Default and announced, then set again. Two identical keys in a row
        /// therefore produce two changes each ending on that key.
        /// </summary>
        public AcceptedHardwareKeyboardCharactersEnum HardwareKeyboardInput
        {
            get { return hardwareKeyboardInput; }
            set
            {
                if (hardwareKeyboardInput == value)
                {
                    hardwareKeyboardInput = AcceptedHardwareKeyboardCharactersEnum.Default;
                    RaisePropertyChanged(nameof(HardwareKeyboardInput));
                }
                hardwareKeyboardInput = value;
                RaisePropertyChanged(nameof(HardwareKeyboardInput));
            }
        }

        /// <summary>
        /// Typing hides the last-used item's text and name and shows the input row. Clearing the
        /// input hides the row again.
        /// </summary>
        public string KeyboardInput
        {
            get { return keyboardInput; }
            set
            {
                if (keyboardInput != value)
                {
                    keyboardInput = value;

                    if (!string.IsNullOrEmpty(keyboardInput))
                    {
                        LastUsedDocumentItemText = string.Empty;
                        LastUsedDocumentItemName = string.Empty;
                        IsKeyboardInputVisible = true;
                    }
                    else
                    {
                        IsKeyboardInputVisible = false;
                    }

                    RaisePropertyChanged(nameof(KeyboardInput));
                }
            }
        }

        /// <summary>
        /// Reading this consumes the input: it captures KeyboardInput and then executes
        /// ResetKeyboardCommand. Read it once per action. Returns 1 when input is empty or lacks a
        /// trailing '*', and null when parsing or the range test fails. For example, "2,5*" trims
        /// to "2,5", becomes "2.5" and yields 2.5, while "3" yields 1.
        /// </summary>
        private decimal? KeyboardQuantity
        {
            get
            {
                int defaultQuantity = 1;
                string input = KeyboardInput;
                ResetKeyboardCommand?.Execute();

                if (string.IsNullOrEmpty(input))
                    return defaultQuantity;

                if (!input.EndsWith("*"))
                    return defaultQuantity;

                // The comma is swapped for a dot because parsing uses the invariant culture, where
                // only the dot is the decimal separator.
                input = input.TrimEnd('*', ' ').Replace(',', '.');

                if (!decimal.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal quantity))
                    return null;

                if (!ralsaLio.Utils.Extensions.Extensions.TestRangeQuantity(quantity))
                    return null;

                return quantity;
            }
        }

        /// <summary>
        /// With no stock items available, the requested value is ignored and visibility follows
        /// Settings.TextItemsSecured. For example, count 0 with TextItemsSecured true keeps the
        /// keyboard shown even when false is assigned.
        /// </summary>
        public bool IsKeyboardVisible
        {
            get { return isKeyboardVisible; }
            set
            {
                bool visible = value;
                if (AvailableStockItemsCount == 0)
                {
                    visible = Settings.TextItemsSecured;
                }
                if (isKeyboardVisible != visible)
                {
                    isKeyboardVisible = visible;
                    RaisePropertyChanged(nameof(IsKeyboardVisible));
                    RaisePropertyChanged(nameof(AreStockItemsVisible));
                    RaisePropertyChanged(nameof(IsStockItemsButtonsVisible));
                    RaisePropertyChanged(nameof(IsLabelNoRecordsVisible));
                    RaisePropertyChanged(nameof(IsTileMenuVisible));
                    RaisePropertyChanged(nameof(IsHideKeyboardButtonVisible));
                    RaisePropertyChanged(nameof(IsSearchTileVisible));
                    RaisePropertyChanged(nameof(IsToolbarVisible));
                    RaisePropertyChanged(nameof(IsCloseToolbarVisible));
                    RaisePropertyChanged(nameof(IsCameraScannerVisible));
                    RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
                }
            }
        }

        public KeyboardOrientation KeyboardOrientation
        {
            get { return keyboardOrientation; }
            set
            {
                if (keyboardOrientation != value)
                {
                    keyboardOrientation = value;
                    RaisePropertyChanged(nameof(KeyboardOrientation));
                }
            }
        }

        public DelegateCommand ResetKeyboardCommand { get; set; }
        /// <summary>
        /// Offered only while the tile menu is hidden and there are stock items to return to.
        /// </summary>
        public bool IsHideKeyboardButtonVisible => !IsTileMenuVisible && AvailableStockItemsCount > 0;

        /// <summary>
        /// On a narrow page this toggles between the document items view and the left part, as the
        /// layout properties below show.
        /// </summary>
        public bool IsDocumentItemsWindowOpened
        {
            get { return isDocumentItemsWindowOpened; }
            set
            {
                if (isDocumentItemsWindowOpened != value)
                {
                    isDocumentItemsWindowOpened = value;
                    RaisePropertyChanged(nameof(IsDocumentItemsWindowOpened));
                    RaisePropertyChanged(nameof(IsDocumentItemsViewVisible));
                    RaisePropertyChanged(nameof(IsStockItemsButtonsVisible));
                    RaisePropertyChanged(nameof(IsLeftPartVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemCategoriesVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemDivisionsVisible));
                    RaisePropertyChanged(nameof(IsToolbarItemSearchVisible));
                    RaisePropertyChanged(nameof(RightPartWidth));
                    RaisePropertyChanged(nameof(LeftPartWidth));
                }
            }
        }

        /// <summary>
        /// Taken from the shared ScannerCache on first access, then kept.
        /// </summary>
        public CameraScanner CameraScanner => cameraScanner ?? (cameraScanner = ContainerProvider.Resolve<ScannerCache>().CameraScanner);

        /// <summary>
        /// Requires both that the scanner is in use and that the device reports a camera.
        /// </summary>
        public bool IsShowCameraScannerButtonVisible => CameraScanner.IsUsed && DependencyService.Get<ICameraService>().IsCameraAvailable;

        public bool IsCameraScannerAnalyzing
        {
            get => isCameraScannerAnalyzing;
            set
            {
                if (isCameraScannerAnalyzing == value)
                    return;

                isCameraScannerAnalyzing = value;
                RaisePropertyChanged(nameof(IsCameraScannerAnalyzing));
            }
        }

        /// <summary>
        /// Showing the camera forces the keyboard closed. Hiding the camera leaves the keyboard as
        /// it is.
        /// </summary>
        public bool IsCameraScannerVisible
        {
            get => isCameraScannerVisible;
            set
            {
                if (isCameraScannerVisible == value)
                    return;

                isCameraScannerVisible = value;
                if (value)
                {
                    IsKeyboardVisible = false;
                }
                RaisePropertyChanged(nameof(IsCameraScannerVisible));
                RaisePropertyChanged(nameof(AreStockItemsVisible));
                RaisePropertyChanged(nameof(IsTileMenuVisible));
                RaisePropertyChanged(nameof(IsLabelNoRecordsVisible));
                RaisePropertyChanged(nameof(IsCloseToolbarVisible));
                RaisePropertyChanged(nameof(IsSearchTileVisible));
                RaisePropertyChanged(nameof(IsToolbarVisible));
                RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
            }
        }

        /// <summary>
        /// The stock item grid shows only when neither the keyboard nor the camera covers it.
        /// </summary>
        public bool AreStockItemsVisible => !IsKeyboardVisible && !IsCameraScannerVisible;
        public bool IsStockItemsButtonsVisible => !IsKeyboardVisible && !IsDocumentItemsViewVisible;
        /// <summary>
        /// A wide page shows both the left part and the document items. A narrow page shows one or
        /// the other, depending on IsDocumentItemsWindowOpened.
        /// </summary>
        public bool IsDocumentItemsViewVisible => IsPageWider || IsDocumentItemsWindowOpened;
        public bool IsLeftPartVisible => IsPageWider || !IsDocumentItemsWindowOpened;

        /// <summary>
        /// Mutually exclusive with IsRecentlyAddedDocumentItemVisible. Each setter turns the other
        /// off when set true, and the inequality guard stops the pair from recursing.
        /// </summary>
        public bool IsKeyboardInputVisible
        {
            get { return isKeyboardInputVisible; }
            set
            {
                if (isKeyboardInputVisible != value)
                {
                    isKeyboardInputVisible = value;
                    RaisePropertyChanged(nameof(IsKeyboardInputVisible));

                    if (value)
                    {
                        IsRecentlyAddedDocumentItemVisible = false;
                    }

                    RaisePropertyChanged(nameof(IsTotalPriceVisible));
                    RaisePropertyChanged(nameof(IsTextTotalPriceVisible));
                }
            }
        }

        /// <summary>
        /// The amount is hidden while the total text equals Strings.NewPurchase, while
        /// IsTextTotalPriceVisible may still show that text.
        /// </summary>
        public bool IsTotalPriceVisible => !IsRecentlyAddedDocumentItemVisible && !IsKeyboardInputVisible && TextTotalPrice != Strings.NewPurchase && !IsTotalPriceTemporarilyHidden;

        public bool IsTextTotalPriceVisible => !IsRecentlyAddedDocumentItemVisible && !IsKeyboardInputVisible && !IsTotalPriceTemporarilyHidden;

        public bool IsRecentlyAddedDocumentItemVisible
        {
            get { return isRecentlyAddedDocumentItemVisible; }
            set
            {
                if (isRecentlyAddedDocumentItemVisible != value)
                {
                    isRecentlyAddedDocumentItemVisible = value;
                    RaisePropertyChanged(nameof(IsRecentlyAddedDocumentItemVisible));

                    if (value)
                    {
                        IsKeyboardInputVisible = false;
                    }

                    RaisePropertyChanged(nameof(IsTotalPriceVisible));
                    RaisePropertyChanged(nameof(IsTextTotalPriceVisible));
                }
            }
        }

        /// <summary>
        /// Private flag that suppresses both total price displays while set.
        /// </summary>
        private bool IsTotalPriceTemporarilyHidden
        {
            get { return isTotalPriceTemporarilyHidden; }
            set
            {
                if (isTotalPriceTemporarilyHidden != value)
                {
                    isTotalPriceTemporarilyHidden = value;
                    RaisePropertyChanged(nameof(IsTotalPriceTemporarilyHidden));

                    RaisePropertyChanged(nameof(IsTotalPriceVisible));
                    RaisePropertyChanged(nameof(IsTextTotalPriceVisible));
                }
            }
        }


        /// <summary>
        /// Parsed as (IsPageHigher, or Search mode with neither keyboard nor camera, or keyboard
        /// shown on a wide page) and at least one available stock item. With zero stock items it is
        /// always false.
        /// </summary>
        public bool IsToolbarVisible => (IsPageHigher || !IsKeyboardVisible && !IsCameraScannerVisible && ActualTilesType == TilesType.Search || IsKeyboardVisible && IsPageWider) && AvailableStockItemsCount > 0;

        /// <summary>
        /// The close button belongs to overlays such as the keyboard. It is hidden while the camera
        /// is open.
        /// </summary>
        public bool IsCloseToolbarVisible => !IsTileMenuVisible && !IsCameraScannerVisible;

        private CancellationTokenSource displayCancellationTokenSource;

        /// <summary>
        /// Every assignment, even of the same text, clears the highlight.
        /// </summary>
        public string LastUsedDocumentItemText
        {
            get { return lastUsedDocumentItemText; }
            set
            {
                lastUsedDocumentItemText = value;
                IsLastUsedDocumentItemTextHighlighted = false;
                RaisePropertyChanged(nameof(LastUsedDocumentItemText));
            }
        }

        public bool IsLastUsedDocumentItemTextHighlighted
        {
            get { return isLastUsedDocumentItemTextHighlighted; }
            set
            {
                if (isLastUsedDocumentItemTextHighlighted != value)
                {
                    isLastUsedDocumentItemTextHighlighted = value;
                    RaisePropertyChanged(nameof(IsLastUsedDocumentItemTextHighlighted));
                }
            }
        }

        public string LastUsedDocumentItemPrice
        {
            get { return lastUsedDocumentItemPrice; }
            set
            {
                lastUsedDocumentItemPrice = value;
                RaisePropertyChanged(nameof(LastUsedDocumentItemPrice));
            }
        }

        private int? LastUsedDocumentItemVatRate { get; set; }

        public string LastUsedDocumentItemName
        {
            get { return lastUsedDocumentItemName; }
            set
            {
                lastUsedDocumentItemName = value;
                RaisePropertyChanged(nameof(LastUsedDocumentItemName));
            }
        }

        private decimal? LastUsedDocumentItemDiscountPercentage { get; set; }

        private string LastUsedDocumentItemUnitOfMeasurement { get; set; }

        private CancellationTokenSource busyActionCancellationTokenSource;

        private Printer printer;

        /// <summary>
        /// Cleared when a warehouse is selected.
        /// </summary>
        private bool isStockItemLoadingBlockedByScanner;

        private CancellationTokenSource calculateItemsCollectionViewWidthCancellationTokenSource;

        private string searchFilter;
        private bool noMoreItemsToLoad;
        /// <summary>
        /// Gates the reload in the StockItemsToShow setter, so resetting it to null before the
        /// first load does not start loading.
        /// </summary>
        private bool isAfterFirstLoad;
        /// <summary>
        /// Bounds on the tile column count.
        /// </summary>
        private const int MinimumColumnCount = 4;
        private const int MaximumColumnCount = 12;

        public Action<DocumentItem> ScrollToAction;

        private SearchType selectedSearchType;
        private Xamarin.Forms.Keyboard searchBarKeyboard;

        private Guid selectedSellingPriceId;

        private bool isBusinessPartnerSellingPriceId;

        private bool isInToolbarSpaceForWarehouseRadiobuttons;

        private int tileFinalWidth;

        private int delayedDocumentsCount;
        /// <summary>
        /// Prism event-aggregator subscription tokens. Being readonly, they can only be assigned in
        /// a constructor or initializer.
        /// </summary>
        private readonly SubscriptionToken setSellingPriceFinishedToken;
        private readonly SubscriptionToken keyboardListenerToken;
        private readonly SubscriptionToken barcodeScannerToken;

        private TileColorPalette tileColor;

        private bool isPaymentProcessing;
        private List<DocumentItem> addedStockItemChilds;

        #region Commands

        /// <summary>
        /// Backing fields for the page's commands, which take typed parameters such as a scan
        /// result, a document item or a stock item.
        /// </summary>
        private DelegateCommand showCameraScannerCommand;

        private DelegateCommand<ZXing.Result> scanResultCommand;

        private DelegateCommand unselectBusinessPartnerCommand;

        private DelegateCommand<DocumentItem> showActionSheetCommand;

        private DelegateCommand<DocumentItem> editDocumentItemCommand;

        private DelegateCommand<DocumentItem> documentItemMenuCommand;

        private DelegateCommand<StockItemSimple> addStockItemToDocumentCommand;

        private DelegateCommand<StockItemSimple> createAndEditDocumentItemCommand;

        private DelegateCommand<Func<DocumentItem>> createAndEditTextDocumentItemCommand;

        private DelegateCommand processPaymentCommand;

        private DelegateCommand openDelayedDocumentCommand;

        private AsyncDelegateCommand openListDelayedDocumentCommand;

        private DelegateCommand createDepositWithdrawalCommand;

        private DelegateCommand<int?> loadStockItemsCommand;

        #endregion
    }
}
