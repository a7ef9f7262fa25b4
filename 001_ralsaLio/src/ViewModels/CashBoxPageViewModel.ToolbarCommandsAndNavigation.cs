/*
 * Runs the cash-box sale screen's toolbar commands and page lifecycle. It switches the tile view
 * between warehouse divisions, categories and search, toggles the EET status, deletes or parks the
 * current document, pages stock items and opens the deposit/withdrawal or delayed-document pages.
 * Before a dirty document is discarded, the user must confirm and pass IsExitAllowedCheck. The
 * document is then either cleared from app properties or, if SaleVoucherService refuses deletion,
 * moved to the delayed documents. OnNavigatedTo applies whatever navigation parameters arrive, and
 * ClearInstance detaches the child instances, event subscriptions and handlers on Document and
 * Settings.
 */
using AutoMapper;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.License;
using ralsaLio.License.Extensions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Document = ralsaLio.Models.Documents.SaleVoucher.Document;

namespace ralsaLio.ViewModels
{
    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        /// <summary>
        /// Opens the delayed-documents list. A clean form navigates straight away. A dirty form
        /// navigates only after the user confirms the discard and the exit check passes; cancelling
        /// either one leaves the page unchanged.
        /// </summary>
        private async void ExecuteOpenListDelayedDocument()
        {
            if (IsFormDirty)
            {
                var answer = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges,
                ExistingChangesWarning, Strings.Ok, Strings.Cancel);

                if (!answer)
                    return;

                var isExitAllowed = await IsExitAllowedCheck();

                if (!isExitAllowed)
                    return;

                var documentService = ContainerProvider.Resolve<SaleVoucherService>();

                // The current sale is never simply dropped. If the service refuses deletion, the
                // user is told and the document is moved into the delayed documents instead of
                // being cleared.
                var canDeleteDocument = documentService.CanDeleteDocumentFromAppProperties(Document);

                if (canDeleteDocument)
                {
                    await DocumentAppPropertiesService.ClearAppPropertiesAsync();
                }
                else
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
                        Strings.DeleteDocumentNotAllowedMoveToDelayed, Strings.Ok);
                    await documentService.MoveDocumentFromAppPropertyToDelayedDocument();
                }

                // Resets the form with true before leaving; the delete and navigation-parameter
                // paths reset with false instead.
                InitializeForm(true);
            }

            await NavigationService.NavigateToAsync(nameof(Views.DelayedDocumentsListPage));
        }

        public DelegateCommand DeleteDocumentCommand { get; set; }

        public bool CanExecuteDeleteDocumentCommand() => !IsBusy;

        /// <summary>
        /// Does nothing on a clean form. Otherwise it applies three gates in order: the permission
        /// check on items, the service's deletion check, and the user's confirmation.
        /// </summary>
        private async void ExecuteDeleteDocument()
        {
            if (!IsFormDirty)
                return;

            // A document with one item and DeleteRecordsSecured false shows the restriction and
            // stops. A document that is dirty only through a business partner or its EET status
            // passes this check.
            if (Document.Items.Any() && !Settings.DeleteRecordsSecured)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument,
                    Strings.DeleteDocumentRestricted, Strings.Ok);
                return;
            }

            var canDeleteDocument = ContainerProvider.Resolve<SaleVoucherService>().CanDeleteDocumentFromAppProperties(Document);

            if (!canDeleteDocument)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
                    Strings.DeleteDocumentNotAllowed, Strings.Ok);
                return;
            }

            var answer = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument,
                Strings.DeleteDocumentQ, Strings.Ok, Strings.Cancel);

            if (answer)
            {
                await DocumentAppPropertiesService.ClearAppPropertiesAsync();

                // Hides the keyboard before the form is reset, so it does not stay open over an
                // empty document.
                IsKeyboardVisible = false;
                InitializeForm(false);
            }
        }

        public DelegateCommand ShowWarehouseDivisionCommand { get; set; }

        public bool CanExecuteShowWarehouseDivisionCommand() => !IsBusy && IsEditable;

        /// <summary>
        /// A selected category belongs to the other view, so it is dropped. With no selection at
        /// all, the shown stock items are cleared. A selected division is kept and stays displayed.
        /// </summary>
        private void ExecuteShowWarehouseDivision()
        {
            ActualTilesType = TilesType.WarehouseDivision;

            if (SelectedWarehouse is WarehouseCategory)
                SelectedWarehouse = null;
            else if (SelectedWarehouse == null)
                StockItemsToShow = null;

            SetToolbarRadioButtonIcon();
        }

        public DelegateCommand ShowWarehouseCategoryCommand { get; set; }

        public bool CanExecuteShowWarehouseCategoryCommand() => !IsBusy && IsEditable;

        /// <summary>
        /// Mirrors the division switch: a selected division is dropped, a null selection clears the
        /// shown items, and a selected category is kept.
        /// </summary>
        private void ExecuteShowWarehouseCategory()
        {
            ActualTilesType = TilesType.WarehouseCategory;

            if (SelectedWarehouse is WarehouseDivision)
                SelectedWarehouse = null;
            else if (SelectedWarehouse == null)
                StockItemsToShow = null;

            SetToolbarRadioButtonIcon();
        }

        public DelegateCommand ShowSearchCommand { get; set; }

        public bool CanExecuteShowSearchCommand() => !IsBusy && IsEditable;

        /// <summary>
        /// The search view gets a new collection built from FilteredStockItems, not the collection
        /// used by the tile views.
        /// </summary>
        private void ExecuteShowSearchCommand()
        {
            ActualTilesType = TilesType.Search;
            StockItemsToShow = new CashBoxStockItemCollection(FilteredStockItems);
        }

        public DelegateCommand ChangeEetStateCommand { get; set; }

        private bool CanExecuteChangeEetState()
        {
            return Settings.ChangeEetSecured && !IsBusy;
        }

        /// <summary>
        /// Toggles only when the valid status for the current time and payments is Waiting,
        /// flipping the document between Waiting and DoNotSend. Any other valid status leaves the
        /// document's status untouched.
        /// </summary>
        private void ExecuteChangeEetState()
        {
            var state = RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now, Document.Payments);

            if (state == DocumentEetStatusEnum.Waiting)
            {
                Document.EetStatus = Document.EetStatus == DocumentEetStatusEnum.Waiting
                    ? DocumentEetStatusEnum.DoNotSend : DocumentEetStatusEnum.Waiting;
            }
        }

        public DelegateCommand FilterStockItemsCommand { get; set; }

        public bool CanExecuteFilterStockItems() => !IsBusy;

        private async void ExecuteFilterStockItems()
        {
            await ApplyAndCancelPreviousFilterForStockItemsAsync(false);
        }

        public DelegateCommand CloseToolbarCommand { get; set; }

        private bool CanExecuteCloseToolbarCommand() => true;

        /// <summary>
        /// Leaving search restores PreviousTilesType and clears the search results. The keyboard is
        /// hidden whether or not search was active.
        /// </summary>
        private void ExecuteCloseToolbar()
        {
            if (ActualTilesType == TilesType.Search)
            {
                ActualTilesType = PreviousTilesType;
                StockItemsToShow = null;
            }

            if (IsKeyboardVisible)
            {
                IsKeyboardVisible = false;
            }
        }

        public DelegateCommand ShowHideKeyboardCommand { get; set; }

        private bool CanExecuteShowHideKeyboardCommand() => true;

        /// <summary>
        /// The check reads the backing field after the property has been set. Hiding the keyboard
        /// while in search also hides the search results.
        /// </summary>
        private void ExecuteShowHideKeyboard()
        {
            IsKeyboardVisible = !IsKeyboardVisible;

            if (!isKeyboardVisible && ActualTilesType == TilesType.Search)
            {
                HideSearchResults();
            }
        }

        public DelegateCommand ActualizeReservedQuantitiesCommand { get; set; }

        private bool CanExecuteActualizeReservedQuantitiesCommand() => true;

        private async void ExecuteActualizeReservedQuantities()
        {
            await ActualizeReservedQuantitiesAsync();
        }

        /// <summary>
        /// Created on first read. ObservesProperty makes the command re-evaluate CanExecute
        /// whenever IsBusy or Document raise a property change.
        /// </summary>
        public DelegateCommand CreateDepositWithdrawalCommand
        {
            get => createDepositWithdrawalCommand ??
                   (createDepositWithdrawalCommand =
                       new DelegateCommand(ExecuteCreateDepositWithdrawal, CanExecuteCreateDepositWithdrawal)
                           .ObservesProperty(() => IsBusy)
                           .ObservesProperty(() => Document));
        }

        /// <summary>
        /// Deposits and withdrawals can start only from a document with no items.
        /// </summary>
        private bool CanExecuteCreateDepositWithdrawal() =>
            !IsBusy && IsEditable && !Document.Items.Any();

        private async void ExecuteCreateDepositWithdrawal()
        {
            // The extra gates apply on iOS only. Missing DepositsWithdrawalsSecured blocks the
            // action unless SyncType is MPohoda. A hidden toolbar deposit/withdrawal option shows
            // a dialog and stops.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (!Settings.DepositsWithdrawalsSecured && Settings.SyncType != SyncTypeEnum.MPohoda)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                        Strings.DepositsAndWithdrawalsTitle,
                        Strings.DepositsAndWithdrawalsRestriction, Strings.Ok);
                    return;
                }

                if (!IsToolbarDepositWithdrawalVisible)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DepositsAndWithdrawalsTitle,
                        Strings.DepositsAndWithdrawalsQuestion, Strings.Ok);
                    return;
                }
            }

            // The flag is set before navigating. When the page initializes again,
            // ExecuteInitializeViewModel calls
            // ResetDocumentAfterReturnFromDepositOrWithdrawalPage. Any selected business partner
            // is removed from the document first.
            IsDepositOrWithdrawalPageOpened = true;

            if (IsBusinessPartnerSelected)
                Document.UnsetBusinessPartner();

            await NavigationService.NavigateToAsync(nameof(Views.CashBoxPayment.DepositOrWithdrawalCashBoxPaymentPage));
        }

        /// <summary>
        /// Created on first read without observed properties, so CanExecute is re-evaluated only
        /// when something raises it explicitly.
        /// </summary>
        public DelegateCommand<int?> LoadStockItemsCommand
        {
            get => loadStockItemsCommand ??
                   (loadStockItemsCommand = new DelegateCommand<int?>(ExecuteLoadStockItems, CanExecuteLoadStockItems));
        }

        /// <summary>
        /// A null count fails the lifted comparison countToLoad &gt; 0, so null and 0 both return
        /// false. Loading is also refused while busy, while a load runs, or once noMoreItemsToLoad
        /// is set.
        /// </summary>
        private bool CanExecuteLoadStockItems(int? countToLoad)
        {
            if (!IsBusy && countToLoad > 0 && !noMoreItemsToLoad)
            {
                return !IsLoadingInProgress;
            }

            return false;
        }

        private async void ExecuteLoadStockItems(int? countToLoad)
        {
            if (countToLoad == null)
                return;

            // With a non-empty search filter, the count is ignored: the search continues by
            // scrolling under the shared cancellation token, and cancellation is swallowed.
            if (!SearchFilter.IsNullOrWhiteSpace())
            {
                await TaskCancellationSupport.ProcessAndIgnoreCancellation(async () => await SearchItemsByScrolling(loadStockItemsCancellationTokenSource.Token));
                return;
            }

            await LoadStockItemsAsync(countToLoad.Value);
        }

        /// <summary>
        /// Sets the pan soft-input mode and stops early if the licence does not resolve. The stock
        /// items get their initial load only before the first load.
        /// </summary>
        protected override async Task ExecuteInitializeViewModel()
        {
            DependencyService.Get<IApplicationService>().SetSoftInputModePan();

            var licenceValid = await this.ResolveLicence();

            if (!licenceValid)
                return;

            ResetDocumentAfterReturnFromDepositOrWithdrawalPage();

            IsPaymentProcessing = false;

            // Not awaited, so initialization goes on. After one second the total price is shown
            // again, on the main thread because it is a bound UI property.
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    IsTotalPriceTemporarilyHidden = false;
                });
            });

            if (!isAfterFirstLoad)
            {
                await LoadStockItemsAsync(InitialLoadCount);
            }
        }

        /// <summary>
        /// Hides the total price while away. OnNavigatedTo and the delayed task in
        /// ExecuteInitializeViewModel show it again.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            TurnOffCameraScanner();

            IsTotalPriceTemporarilyHidden = true;
        }

        /// <summary>
        /// Each parameter key is checked on its own and in this order, so a single navigation can
        /// apply several actions. The total price is always shown at the end.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("SelectedBusinessPartner"))
            {
                var selectedBusinessPartner = (BusinessPartner)parameters["SelectedBusinessPartner"];

                Document.SetBusinessPartner(selectedBusinessPartner);

                // Persists the chosen partner as JSON under the app property BusinessPartner.
                await ApplicationProperty.SavePropertyValueAsync("BusinessPartner",
                    JsonConvert.SerializeObject(selectedBusinessPartner), true);

                // Looks up the partner's SellingPriceType by Code in SellingPrices. The price
                // switches only if a match exists and differs from the current one; for example, a
                // type with no match leaves the price as it is. IsBusinessPartnerSellingPriceId
                // records the switch, so a later partner without a type reverts to the default
                // price.
                if (selectedBusinessPartner.SellingPriceType != null)
                {
                    var businessPartnerSellingPriceId =
                        SellingPrices.FirstOrDefault(s => s.Code == selectedBusinessPartner.SellingPriceType);

                    if (businessPartnerSellingPriceId != null && SelectedSellingPriceId != businessPartnerSellingPriceId.Id)
                    {
                        SelectedSellingPriceId = businessPartnerSellingPriceId.Id;
                        IsBusinessPartnerSellingPriceId = true;
                        DependencyService.Get<IDialogService>().ShowNotification(Strings.SellingPriceWasChanged);
                    }
                }
                else if (IsBusinessPartnerSellingPriceId)
                {
                    ChangeToDefaultSellingPriceId();
                }
            }

            if (parameters.ContainsKey("DocumentItem"))
            {
                var newItem = (DocumentItem)parameters["DocumentItem"];

                // Without LongPressUsed, the item goes through UpdateDocumentItem. With it, the
                // item is recalculated and added as a new line, then saved and described. The text
                // is captured first because newItem is replaced by the recalculation result.
                if (!parameters.ContainsKey("LongPressUsed"))
                {
                    UpdateDocumentItem(newItem);
                }
                else
                {
                    var originalText = newItem.Text;

                    newItem = DocumentCalculationService.RecalculateDocumentItem(newItem);

                    // A null result from RecalculateDocumentItem leads to an out-of-range warning
                    // built from the original text. The warning is not awaited.
                    if (newItem == null)
                    {
                        DisplayOutOfRangeAddWarningAsync(originalText);
                    }
                    else
                    {
                        AddDocumentItemToDocument(newItem);
                        SaveDocItemsToAppProperty();
                        DisplayLastUsedDocumentItemDescription(newItem);
                    }
                }
            }

            if (parameters.ContainsKey("InitializeCashBox"))
            {
                InitializeForm(false);
            }

            // Coming back from the delayed documents resets the form, refreshes reserved
            // quantities and updates the delayed-document count.
            if (parameters.ContainsKey("ReturnFromDelayedDocumentPage"))
            {
                InitializeForm(false);
                ActualizeReservedQuantities();

                SetDelayedDocumentsCount();
            }

            if (parameters.ContainsKey("DelayedDocumentFinished"))
            {
                var delayedDocId = (Guid)parameters["DelayedDocumentFinished"];
                await SetDocumentFromDelayedDocument(delayedDocId);
            }

            IsTotalPriceTemporarilyHidden = false;
        }

        /// <summary>
        /// A null Document counts as clean. Otherwise the form is dirty if the document has items,
        /// has a business partner, or its EetStatus differs from the valid status computed for it.
        /// </summary>
        public bool IsFormDirty
        {
            get
            {
                if (Document == null)
                    return false;

                var eet = RalsaLioEetClient.GetValidEetStatus(Document);

                return (Document.Items.Any())
                    || (Document.BusinessPartnerId != null)
                    || (!(Document.EetStatus == eet));
            }
        }

        public string ExistingChangesWarning => Strings.NonSavedChanges;

        /// <summary>
        /// Same rule as the delete command: a document with items cannot be discarded without
        /// DeleteRecordsSecured.
        /// </summary>
        public async Task<bool> IsExitAllowedCheck()
        {
            if (Document.Items.Any() && !Settings.DeleteRecordsSecured)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument,
                    Strings.DeleteDocumentRestricted, Strings.Ok);
                return false;
            }

            return true;
        }

        public Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult) => Task.CompletedTask;

        /// <summary>
        /// Always asks for confirmation, whether or not the form is dirty. Only after both checks
        /// pass is the document handled and the form reset.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            var answer = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges,
                             ExistingChangesWarning, Strings.Ok, Strings.Cancel);

            if (!answer)
                return;

            var isExitAllowed = await IsExitAllowedCheck();

            if (!isExitAllowed)
                return;

            await HandleDocumentDeletionFromAppProperties();

            InitializeForm(true);
        }

        /// <summary>
        /// No confirmation here: the document is cleared or moved to the delayed documents, then
        /// unset.
        /// </summary>
        public async Task OnMenuClicked()
        {
            await HandleDocumentDeletionFromAppProperties();
            UnsetDocument();
        }

        private async Task HandleDocumentDeletionFromAppProperties()
        {
            var documentService = ContainerProvider.Resolve<SaleVoucherService>();

            if (!documentService.CanDeleteDocumentFromAppProperties(Document))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
                    Strings.DeleteDocumentNotAllowedMoveToDelayed, Strings.Ok);

                // Only this path refreshes reserved quantities afterwards. The clearing path does
                // not refresh them.
                await documentService.MoveDocumentFromAppPropertyToDelayedDocument();
                await ActualizeReservedQuantitiesAsync();
            }
            else
            {
                await DocumentAppPropertiesService.ClearAppPropertiesAsync();
            }
        }

        /// <summary>
        /// Always allows the app to close.
        /// </summary>
        public async Task<bool> OnCloseAppRequested()
        {
            return await Task.FromResult(true);
        }

        public bool IsFormBusy => IsBusy;

        public event PropertyChangedEventHandler IsFormBusyChanged;

        /// <summary>
        /// IsFormBusy just mirrors IsBusy, so callers must raise this event themselves whenever
        /// IsBusy changes.
        /// </summary>
        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));
        }

        /// <summary>
        /// Clears the child instances first and then empties the list, so a repeated call does not
        /// clear them again. It then drops the three event subscriptions and detaches the handlers
        /// on Document, its Items and Settings.
        /// </summary>
        public void ClearInstance()
        {
            if (ChildClearInstances != null)
            {
                foreach (var childClearInstance in ChildClearInstances)
                {
                    childClearInstance?.ClearInstance();
                }

                ChildClearInstances.Clear();
            }

            EventSystem.Unsubscribe<SetSellingPriceEvent>(setSellingPriceFinishedToken);
            EventSystem.Unsubscribe<KeyboardListenerEvent>(keyboardListenerToken);
            EventSystem.Unsubscribe<BarcodeScannerDataListenerEvent>(barcodeScannerToken);

            if (Document != null)
            {
                Document.PropertyChanged -= OnDocumentPropertyChanged;

                if (Document.Items != null)
                {
                    Document.Items.CollectionChanged -= OnDocumentItemsCollectionChanged;
                }
            }

            if (Settings != null)
            {
                Settings.PropertyChanged -= OnSettingsPropertyChanged;
            }
        }

        public List<IClearInstance> ChildClearInstances { get; set; }

        /// <summary>
        /// Creates the list on first use. Duplicates are not filtered, so an instance added twice
        /// is cleared twice.
        /// </summary>
        private void AddToChildClearInstances(IClearInstance clearInstance)
        {
            if (ChildClearInstances == null)
                ChildClearInstances = new List<IClearInstance>();

            ChildClearInstances.Add(clearInstance);
        }

        /// <summary>
        /// After the base destroy, the stored SelectedSellingPriceId is saved as null. This is
        /// async void, so the caller does not wait for the save.
        /// </summary>
        public override async void Destroy()
        {
            base.Destroy();

            await ApplicationProperty.SavePropertyValueAsync("SelectedSellingPriceId", null, true);
        }
    }
}
