/*
 * Shows one sale voucher in detail: its VAT totals, EET result, sync notes, items and payments,
 * and lets the user switch whether the selected payment goes through a payment terminal. Assigning
 * Document recomputes the VAT totals, raises change notifications for every property derived from
 * it and refreshes the toolbar's send command. Opening a payment sets SelectedDocumentPayment,
 * SelectedPaymentMethod and the terminal toggle without side effects. A user flip of
 * IsSelectedPaymentTerminalUsed then runs OnPropertyChanged, ResolveIsTerminalUsedChange and
 * SetPaymentTerminalStatus, which may merge with the server copy, export, persist and roll back on
 * failure. DoNotResolveIsTerminalUsedChange tells code-driven toggle changes apart from user ones,
 * and the event subscriptions made at initialization are released at finalization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Velsara.Common.Extensions;

using ralsaLio.Api.Services;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Extensions;

using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.ActionToolbars;
using ralsaLio.Utils;
using ralsaLio.Views;
using ralsaLio.Views.CashBoxPayment;
using ralsaLio.Views.Documents;
using ralsaLio.Views.Reports;
using ralsaLio.Xml;

using Velsara.Terminals.Enums;

namespace ralsaLio.ViewModels.DocumentDetails.SaleVoucherDetail
{
    public class SaleVoucherDetailPageViewModel : DocumentDetailPageViewModelBase<Document, DocumentItem>
    {
        /// <summary>
        /// Handler wrapped through WeakRefEventAggregator.AddHandler and attached to the
        /// PropertyChanged event of each non-null document assigned to Document.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> documentPropertyChangedAction;
        private SubscriptionToken documentPhSyncStatusChangedSubscriptionToken;
        /// <summary>
        /// Subscription tokens are kept only so ExecuteFinalizeViewModel can pass them back to
        /// EventSystem.Unsubscribe.
        /// </summary>
        private SubscriptionToken documentChangedSubscriptionToken;
        private SubscriptionToken eetTabPageChangedSubscriptionToken;

        private SaleVoucherRepository saleVoucherRepository;

        /// <summary>
        /// Resolved from the container on first use and then reused; ShowEetPhSyncNote reads its
        /// EetStatusesSentToEet through it.
        /// </summary>
        private SaleVoucherRepository SaleVoucherRepository => saleVoucherRepository ??= ContainerProvider.Resolve<SaleVoucherRepository>();

        /// <summary>
        /// Under the SyncTypeEnum.MPohoda sync type this is the server's modification date,
        /// otherwise the PhSyncDate; it is null while there is no document.
        /// </summary>
        public DateTimeOffset? SynchronizationDate => CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda
             ? Document?.ServerModifiedDate
             : Document?.PhSyncDate;

        #region DOCUMENT

        private Document document;
        public override Document Document
        {
            get => document;
            set
            {
                // Assigning a value that compares equal to the current one returns early, so no
                // handler is attached twice and no notifications fire.
                if (document == value)
                    return;

                document = value;

                if (document != null)
                {
                    // Each rate total is base plus VAT, e.g. PriceLow 100 and PriceLowVat 15 give
                    // PriceLowTotal 115; assigning null leaves the previous totals unchanged.
                    PriceThirdTotal = document.PriceThird + document.PriceThirdVat;
                    PriceLowTotal = document.PriceLow + document.PriceLowVat;
                    PriceHighTotal = document.PriceHigh + document.PriceHighVat;
                    document.PropertyChanged += WeakRefEventAggregator.AddHandler<System.ComponentModel.PropertyChangedEventHandler>(document, documentPropertyChangedAction);
                }

                // The listed properties have no backing fields and are computed from Document, so
                // bindings only reread them when they are notified here.
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsDocumentWithEetWarning));
                RaisePropertyChanged(nameof(WarningDescription));
                RaisePropertyChanged(nameof(IsDocumentWithEetError));
                RaisePropertyChanged(nameof(ErrorDescription));
                RaisePropertyChanged(nameof(PhSyncNote));
                RaisePropertyChanged(nameof(IsPhSyncNoteVisible));
                RaisePropertyChanged(nameof(IsPhSyncDateVisible));
                RaisePropertyChanged(nameof(Price));
                RaisePropertyChanged(nameof(OperationCode));
                RaisePropertyChanged(nameof(IsOperationVisible));
                RaisePropertyChanged(nameof(IsSelectedPaymentTerminalStatusChangeEnabled));
                RaisePropertyChanged(nameof(IsSaleVoucher));
                RaisePropertyChanged(nameof(IsItemPageVisible));
                RaisePropertyChanged(nameof(IsEetPageVisible));
                RaisePropertyChanged(nameof(DocumentPaymentOnHeaderPage));
                RaisePropertyChanged(nameof(SynchronizationDate));

                // The cast requires ToolbarProvider to be a
                // SaleVoucherDetailActionToolbarProvider; otherwise InvalidCastException is thrown
                // after the document was already stored.
                SaleVoucherDetailActionToolbarProvider actionToolbarProvider = (SaleVoucherDetailActionToolbarProvider)ToolbarProvider;
                actionToolbarProvider.RaiseSendDocumentCommandCanExecuteChanged();
            }
        }

        #endregion

        #region CONSTANTS

        /// <summary>
        /// Fixed rate identifiers exposed to the view as read-only values; nothing in this class
        /// changes them.
        /// </summary>
        public int ZeroVatRate { get; } = 0;
        public int HighVatRate { get; } = 1;
        public int LowVatRate { get; } = 2;
        public int ThirdVatRate { get; } = 3;

        /// <summary>
        /// Displayed price includes rounding, e.g. Price 99.60 and RoundingAmount 0.40 give 100.00;
        /// without a document it is zero.
        /// </summary>
        public decimal Price => Document == null ? decimal.Zero : Document.Price + Document.RoundingAmount;

        #endregion

        #region TOTAL PRICE

        private decimal priceThirdTotal;

        public decimal PriceThirdTotal
        {
            get => priceThirdTotal;
            set
            {
                if (priceThirdTotal == value)
                    return;

                priceThirdTotal = value;
                RaisePropertyChanged();
            }
        }

        private decimal priceLowTotal;
        public decimal PriceLowTotal
        {
            get => priceLowTotal;
            set
            {
                if (priceLowTotal == value)
                    return;

                priceLowTotal = value;
                RaisePropertyChanged();
            }
        }

        private decimal priceHighTotal;
        public decimal PriceHighTotal
        {
            get => priceHighTotal;
            set
            {
                if (priceHighTotal == value)
                    return;

                priceHighTotal = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region DOCUMENT ITEM

        public bool IsDocumentItemInEditMode => SelectedDocumentItem != null;

        private DocumentItem selectedDocumentItem;
        /// <summary>
        /// No equality check: reassigning the same item still re-raises all four dependent
        /// notifications.
        /// </summary>
        public DocumentItem SelectedDocumentItem
        {
            get => selectedDocumentItem;
            set
            {
                selectedDocumentItem = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsDocumentItemInEditMode));
                RaisePropertyChanged(nameof(DocumentItemQuantity));
                RaisePropertyChanged(nameof(IsEetItemTypeVisible));
            }
        }

        #endregion

        #region EET STATUS

        /// <summary>
        /// True for both Error and InvalidData statuses; any other status or a missing document
        /// gives false.
        /// </summary>
        public bool IsDocumentWithEetError => Document != null && Document.EetStatus.In(DocumentEetStatusEnum.Error,
                                                                               DocumentEetStatusEnum.InvalidData);

        public string ErrorDescription
        {
            get
            {
                // No document or no error code yields an empty description.
                if (Document?.EetErrorCode == null)
                    return string.Empty;

                // Codes below 1000 go through EetErrorDescriptionFormat with message and code,
                // e.g. code 5 shows both; a code of 1000 or more shows only the message text.
                return Document.EetErrorCode.Value < 1000
                    ? string.Format(Strings.EetErrorDescriptionFormat, Document.EetResponseDetails.Error.Message, Document.EetErrorCode)
                    : Document.EetResponseDetails.Error.Message;
            }
        }

        public bool IsDocumentWithEetWarning => Document != null && Document.EetStatus == DocumentEetStatusEnum.SuccessWithWarning;

        /// <summary>
        /// Each warning is formatted with its message and code and the results are joined with
        /// newlines; a missing document, null list or empty list gives an empty string.
        /// </summary>
        public string WarningDescription =>
            Document?.EetResponseDetails.Warnings == null || !Document.EetResponseDetails.Warnings.Any()
                ? string.Empty
                : String.Join("\n",
                              Document.EetResponseDetails.Warnings.Select(w => string.Format(Strings.EetWarningDescriptionFormat, w.Message, w.Code)));


        private bool showDetailWithTabEet;
        /// <summary>
        /// Set from the "showDetailWithTabEet" navigation parameter in OnNavigatedTo.
        /// </summary>
        public bool ShowDetailWithTabEet
        {
            get => showDetailWithTabEet; 
            set
            {
                if (showDetailWithTabEet == value)
                    return;

                showDetailWithTabEet = value;
                RaisePropertyChanged();
            }
        }


        #endregion

        #region VISIBILITY

        /// <summary>
        /// Item and EET tabs are shown only when the voucher type is SaleVoucher, so both are
        /// hidden while there is no document.
        /// </summary>
        public bool IsItemPageVisible => IsSaleVoucher;
        public bool IsEetPageVisible => IsSaleVoucher;

        /// <summary>
        /// Property pattern: a null document counts as visible; only a present document whose
        /// status is NotSynchronized hides the date.
        /// </summary>
        public bool IsPhSyncDateVisible => Document is not { PhSyncStatus: SyncStatusEnum.NotSynchronized };

        #endregion

        #region
 
        /// <summary>
        /// Checks run in order: Error or SynchronizedWithWarning return the document's own note,
        /// Synchronized returns the formatted confirmation, an unsynchronized document already sent
        /// to EET returns the exclusion warning, and anything else is empty.
        /// </summary>
        public string PhSyncNote
        {
            get
            {
                if (Document != null)
                {
                    if (Document.PhSyncStatus.In(SyncStatusEnum.Error, SyncStatusEnum.SynchronizedWithWarning))
                        return Document.PhSyncNote;

                    if (Document.PhSyncStatus == SyncStatusEnum.Synchronized)
                        return String.Format(Strings.PhSyncConfirmationNotImported, Strings.SaleVoucherWithSecondGramaticalCaseLowerCase);

                    if (ShowEetPhSyncNote)
                        return Strings.DocumentNotIncludedToSynchronizationWarning;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same branch order as PhSyncNote, so the note is visible in exactly the
        /// states where PhSyncNote takes a non-default branch.
        /// </summary>
        public bool IsPhSyncNoteVisible
        {
            get
            {
                if (Document != null)
                {
                    if (Document.PhSyncStatus.In(SyncStatusEnum.Error, SyncStatusEnum.SynchronizedWithWarning, SyncStatusEnum.Synchronized))
                        return true;

                    if (ShowEetPhSyncNote)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reads Document without a null check; both callers only evaluate it inside their own null
        /// checks.
        /// </summary>
        private bool ShowEetPhSyncNote => Document.PhSyncStatus == SyncStatusEnum.NotSynchronized && Document.EetStatus.In(SaleVoucherRepository.EetStatusesSentToEet);
        #endregion

        #region PAYMENT METHODS

        private List<PaymentMethod> paymentMethods;
        /// <summary>
        /// Loaded once from PaymentMethodService with DeletedRecord.With and cached for the life of
        /// the view model; later changes to payment methods are not picked up.
        /// </summary>
        public List<PaymentMethod> PaymentMethods
        {
            get
            {
                if (paymentMethods == null)
                {
                    PaymentMethodService paymentMethodService = ContainerProvider.Resolve<PaymentMethodService>();
                    paymentMethods = paymentMethodService.GetAllWithAccountings(DeletedRecord.With).ToList();
                }

                return paymentMethods;
            }
        }
        #endregion

        #region SELECTED DOCUMENT ITEM 

        /// <summary>
        /// Empty when no item is selected, otherwise the quantity in general ("G") format.
        /// </summary>
        public string DocumentItemQuantity => SelectedDocumentItem == null ? string.Empty : String.Format("{0:G}", SelectedDocumentItem.Quantity);
        /// <summary>
        /// The EET item type row appears only for a selected item whose type is not NotSet.
        /// </summary>
        public bool IsEetItemTypeVisible => SelectedDocumentItem != null && SelectedDocumentItem.EetItemType != EetItemType.NotSet;

        #endregion

        #region TAB PAGES

        private bool showEetTab;
        /// <summary>
        /// Updated by OnEetTabPageVisibilityChanged whenever an EetTabPageVisibilityChangedEvent
        /// arrives.
        /// </summary>
        public bool ShowEetTab
        {
            get => showEetTab;
            set
            {
                if (showEetTab == value)
                    return;

                showEetTab = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Looked up through OperationRepository on every read; a document without an operation
        /// gives null, which also makes IsOperationVisible false.
        /// </summary>
        public string OperationCode => GetOperationCode(Document?.Operation);

        public bool IsOperationVisible => !string.IsNullOrEmpty(OperationCode);

        /// <summary>
        /// Matches the first payment's method id against the cached list; no document, no payments
        /// or no match gives null.
        /// </summary>
        public PaymentMethod DocumentPaymentOnHeaderPage => PaymentMethods?.FirstOrDefault(x => x.Id == Document?.Payments.FirstOrDefault()?.PaymentMethodId);

        #endregion

        #region PAYMENT

        
        
        private DocumentPayment selectedDocumentPayment;
        /// <summary>
        /// Every assignment notifies the payment detail panel's properties that read it.
        /// </summary>
        public DocumentPayment SelectedDocumentPayment
        {
            get => selectedDocumentPayment;
            // Only the payment commands and SetPaymentTerminalStatus assign it; the setter has no
            // equality check.
            private set
            {
                selectedDocumentPayment = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsPaymentDetailVisible));
                RaisePropertyChanged(nameof(IsSelectedPaymentCreditCardType));
                RaisePropertyChanged(nameof(IsSelectedPaymentTicketType));
                RaisePropertyChanged(nameof(IsSelectedPaymentForeignCurrencyType));
                RaisePropertyChanged(nameof(IsSelectedPaymentTerminalStatusChangeEnabled));
            }
        }

        private PaymentMethod selectedPaymentMethod;
        /// <summary>
        /// Resolved from the opened payment by GetSelectedPaymentMethod;
        /// IsSelectedPaymentTerminalStatusChangeEnabled needs it to be non-null.
        /// </summary>
        public PaymentMethod SelectedPaymentMethod
        {
            get => selectedPaymentMethod; 
            set
            {
                if (selectedPaymentMethod == value)
                    return;

                selectedPaymentMethod = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsSelectedPaymentTerminalStatusChangeEnabled));
            }
        }


        public bool IsPaymentDetailVisible => SelectedDocumentPayment != null;
        public bool IsSelectedPaymentCreditCardType => SelectedDocumentPayment != null && SelectedDocumentPayment.PaymentType == PaymentType.creditCard;
        public bool IsSelectedPaymentTicketType => SelectedDocumentPayment != null && SelectedDocumentPayment.PaymentType == PaymentType.ticket;
        public bool IsSelectedPaymentForeignCurrencyType => SelectedDocumentPayment != null && SelectedDocumentPayment.PaymentType == PaymentType.foreignCurrency;

        private bool isSelectedPaymentTerminalUsed;
        /// <summary>
        /// Changing this value raises a notification that OnPropertyChanged turns into
        /// ResolveIsTerminalUsedChange unless DoNotResolveIsTerminalUsedChange is set; assigning
        /// the current value does nothing.
        /// </summary>
        public bool IsSelectedPaymentTerminalUsed
        {
            get => isSelectedPaymentTerminalUsed;
            set
            {
                if (isSelectedPaymentTerminalUsed == value)
                    return;

                isSelectedPaymentTerminalUsed = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// All conditions must hold: a payment and method are selected, the payment is not
        /// CardNotUsed, one of the method's accountings is tied to the company's centre and
        /// terminal type, and under any sync type other than SyncTypeEnum.MPohoda the document is
        /// neither SynchronizedAndConfirmed nor SynchronizedWithWarning.
        /// </summary>
        public bool IsSelectedPaymentTerminalStatusChangeEnabled => SelectedDocumentPayment != null
                                                                 && SelectedPaymentMethod != null
                                                                 && SelectedDocumentPayment.PaymentTerminalStatus != PaymentTerminalStatusEnum.CardNotUsed
                                                                 && SelectedPaymentMethod.PaymentMethodAccountings.Any(i => i.GetIsAssociatedWithTerminal(CompanyCacheProvider.ActiveCompany.Centre, CompanyCacheProvider.Settings.PaymentTerminalType))
                                                                 && (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda || Document.PhSyncStatus.NotIn(SyncStatusEnum.SynchronizedAndConfirmed, SyncStatusEnum.SynchronizedWithWarning));

        /// <summary>
        /// True only inside ChangeIsTerminalUsedWithoutResolve, so code-driven toggle changes skip
        /// the dialogs.
        /// </summary>
        private bool DoNotResolveIsTerminalUsedChange { get; set; }

        #endregion

        public bool IsSaleVoucher => Document?.SaleVoucherType == SaleVoucherType.SaleVoucher;

        /// <summary>
        /// Zero-VAT share is the EET total minus every other EET category, with missing values
        /// counted as zero, e.g. total 500, high 300 and low 100 give 100; a result of exactly zero
        /// returns null.
        /// </summary>
        public decimal? EetZeroVat
        {
            get
            {
                if (Document != null)
                {
                    decimal amount = Document.EetTotalPrice.GetValueOrDefault()
                                     - (Document.EetUsedGoodsBasicVatRatePrice.GetValueOrDefault()
                                        + Document.EetUsedGoodsFirstReducedVatRatePrice.GetValueOrDefault()
                                        + Document.EetUsedGoodsSecondReducedVatRatePrice.GetValueOrDefault()
                                        + Document.EetExemptPrice.GetValueOrDefault()
                                        + Document.EetPriceHighTotal.GetValueOrDefault()
                                        + Document.EetPriceLowTotal.GetValueOrDefault()
                                        + Document.EetPriceThirdTotal.GetValueOrDefault()
                                        + Document.EetSubsequentDrawingOrSettlementPaymentsPrice.GetValueOrDefault()
                                        + Document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice.GetValueOrDefault()
                                     );

                    return amount == decimal.Zero ? (decimal?)null : amount;
                }

                return null;
            }
        }

        /// <summary>
        /// Only the item-close command is built here; the other commands are created lazily on
        /// first access.
        /// </summary>
        public SaleVoucherDetailPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            CloseDocumentItemDetailCommand = new DelegateCommand(ExecuteCloseDocumentItemDetail);
        }

        /// <summary>
        /// Runs after the user flips the toggle, so the toggle already holds the new value. While
        /// busy, the flip is undone silently. Turning it on offers the payment edit page; otherwise
        /// the status becomes InProgress without a variable symbol. Turning it off asks for
        /// confirmation, then sets DoNotSend or restores the toggle.
        /// </summary>
        private async Task ResolveIsTerminalUsedChange()
        {
            if (IsBusy)
            {
                // Example: the toggle was just set to true during another operation, so it is put
                // back to false without reopening this method.
                ChangeIsTerminalUsedWithoutResolve(!IsSelectedPaymentTerminalUsed);
                return;
            }

            IsBusy = true;

            try
            {
                if (IsSelectedPaymentTerminalUsed)
                {
                    bool openPaymentDetailPage = await DependencyService.Resolve<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.AddPaymentTerminalValuesRequest, Strings.Yes, Strings.No);
                    if (openPaymentDetailPage)
                    {
                        // The date part of the document date is passed to the edit page, which
                        // sends a VariableSymbol back to OnNavigatedTo.
                        await NavigationService.NavigateToAsync("DocumentPaymentEditPage", new NavigationParameters()
                        {
                            {"DateOfTransaction", Document.Date.Date }
                        });

                        // The toggle goes back to false because no status was written yet; the
                        // later SetPaymentTerminalStatus call from OnNavigatedTo sets it to true
                        // on success.
                        ChangeIsTerminalUsedWithoutResolve(false);
                        return;
                    }

                    // Creating a payment in the payment terminal
                    await SetPaymentTerminalStatus(PaymentTerminalStatusEnum.InProgress, null, true);
                }
                else
                {
                    bool removePaymentFromTerminal = await DependencyService.Resolve<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.RemovePaymentTerminalValuesRequest, Strings.Yes, Strings.No);
                    if (removePaymentFromTerminal)
                    {
                        // Deleting the payment from the payment terminal
                        await SetPaymentTerminalStatus(PaymentTerminalStatusEnum.DoNotSend, null, false);
                    }
                    else
                    {
                        ChangeIsTerminalUsedWithoutResolve(true);
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private Command<DocumentItem> showItemDetailCommand;
        /// <summary>
        /// Created lazily on first access; executing it only makes the tapped item the selected
        /// one, which opens the item detail.
        /// </summary>
        public Command<DocumentItem> ShowItemDetailCommand => showItemDetailCommand ??= new Command<DocumentItem>(ShowDocumentItemDetail);

        private void ShowDocumentItemDetail(DocumentItem documentItem)
        {
            SelectedDocumentItem = documentItem;
        }

        public DelegateCommand CloseDocumentItemDetailCommand { get; set; }
        /// <summary>
        /// Clearing the selection hides the item detail and empties DocumentItemQuantity.
        /// </summary>
        private void ExecuteCloseDocumentItemDetail()
        {
            SelectedDocumentItem = null;
        }

#region PAYMENT COMMAND

        private DelegateCommand<DocumentPayment> openPaymentDetailCommand;
        public DelegateCommand<DocumentPayment> OpenPaymentDetailCommand =>
            openPaymentDetailCommand ??= new DelegateCommand<DocumentPayment>(ExecuteOpenPaymentDetailCommand);

        /// <summary>
        /// SelectedDocumentPayment is set first, so notifications for the payment panel fire before
        /// the method and toggle are updated.
        /// </summary>
        private void ExecuteOpenPaymentDetailCommand(DocumentPayment documentPayment)
        {
            SelectedDocumentPayment = documentPayment;
            SelectedPaymentMethod = GetSelectedPaymentMethod(documentPayment);
            // Toggle is on for any status except DoNotSend and CardNotUsed, and off for a null
            // payment; it is set without triggering the dialogs.
            ChangeIsTerminalUsedWithoutResolve(documentPayment != null
                                               && documentPayment.PaymentTerminalStatus != PaymentTerminalStatusEnum.DoNotSend
                                               && documentPayment.PaymentTerminalStatus != PaymentTerminalStatusEnum.CardNotUsed);
        }

        private DelegateCommand closePaymentDetailCommand;
        public DelegateCommand ClosePaymentDetailCommand =>
            closePaymentDetailCommand ??= new DelegateCommand(ExecuteClosePaymentDetailCommand);

        /// <summary>
        /// Only the payment is cleared; SelectedPaymentMethod and the toggle keep their values
        /// until the next payment is opened.
        /// </summary>
        private void ExecuteClosePaymentDetailCommand()
        {
            SelectedDocumentPayment = null;
        }

#endregion


        /// <summary>
        /// Gives the toolbar the cached payment methods, reads the EET-tab flag and handles the
        /// return from DocumentPaymentEditPage.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            SaleVoucherDetailActionToolbarProvider actionToolbarProvider = (SaleVoucherDetailActionToolbarProvider)ToolbarProvider;
            actionToolbarProvider.SetPaymentMethods(PaymentMethods);

            // A missing key gives false; a present value is cast to bool, and a value of another
            // type throws.
            ShowDetailWithTabEet = parameters.ContainsKey("showDetailWithTabEet") && (bool)parameters["showDetailWithTabEet"];

            // The returned task is not awaited, so OnNavigatedTo completes while the status change
            // and its dialogs are still running.
            if (parameters.ContainsKey("VariableSymbol"))
            {
                // When parameter exists, means it returns from navigation DocumentPaymentEditPage
                // For payment is created VariableSymbol for createting in PaymentTerminal
                // We want to use this VariableSymbol for payment Terminal status

                string variableSymbol = (string)parameters["VariableSymbol"];

                // Creating a payment in the payment terminal
                SetPaymentTerminalStatus(PaymentTerminalStatusEnum.InProgress, variableSymbol, true);
            }
        }


        /// <summary>
        /// Subscribes before the base initialization runs and stores the tokens for
        /// ExecuteFinalizeViewModel; the navigation stack is adjusted at the same time.
        /// </summary>
        protected override Task ExecuteInitializeViewModel()
        {
            documentChangedSubscriptionToken = EventSystem.Subscribe<DocumentChangedEvent>(OnDocumentChanged);
            eetTabPageChangedSubscriptionToken = EventSystem.Subscribe<EetTabPageVisibilityChangedEvent, bool>(OnEetTabPageVisibilityChanged);
            SetNavigationStack();
            return base.ExecuteInitializeViewModel();
        }

        public override void InitializeTabPageCollection()
        {
            // Implementation not needed
        }

        private void OnEetTabPageVisibilityChanged(bool showEetTabPage)
        {
            ShowEetTab = showEetTabPage;
        }

        /// <summary>
        /// Only the Document notification is raised; the setter does not run, so the rate totals
        /// and derived flags are not recomputed here.
        /// </summary>
        private void OnDocumentChanged()
        {
            RaisePropertyChanged(nameof(Document));
        }

        /// <summary>
        /// Works only when the main page is a RootPage whose Detail is a NavigationPage; otherwise
        /// the stack is left unchanged.
        /// </summary>
        private void SetNavigationStack()
        {
            NavigationPage navigationPage = (Application.Current.MainPage as RootPage)?.Detail as NavigationPage;
            if (navigationPage == null)
                return;

            if (!CompanyCacheProvider.Settings.AgendaHistorySecured)
            {
                // Without AgendaHistorySecured, the first cash box payment, reports and documents
                // pages are taken out of the stack below this page.
                RemoveSecuredPageFromNavigation<CashBoxPaymentPageBase>(navigationPage);
                RemoveSecuredPageFromNavigation<ReportsPage>(navigationPage);
                RemoveSecuredPageFromNavigation<DocumentsPage>(navigationPage);
            }
            else //if there is no page in NavigationStack then add default one
            {
                // With AgendaHistorySecured, a new ReportsPage is inserted just below the current
                // page when neither a reports nor a documents page is already in the stack.
                if (!navigationPage.Navigation.NavigationStack.Any(i => i is ReportsPage || i is DocumentsPage))
                {
                    //vlozi sa sem vyssie kedze je tesne pred stranou CurrentPage v stacku
                    navigationPage.Navigation.InsertPageBefore(new ReportsPage(), navigationPage.CurrentPage);
                }
            }
        }

        /// <summary>
        /// Removes only the first page of type TPage; any further pages of that type stay in the
        /// stack.
        /// </summary>
        private void RemoveSecuredPageFromNavigation<TPage>(NavigationPage navigationPage) where TPage : Page
        {
            Page securedPage = navigationPage.Navigation.NavigationStack.FirstOrDefault(x => x is TPage);
            if (securedPage != null)
                navigationPage.Navigation.RemovePage(securedPage);
        }

        /// <summary>
        /// Releases all three event subscriptions before the base finalization runs.
        /// </summary>
        protected override Task ExecuteFinalizeViewModel()
        {
            EventSystem.Unsubscribe<DocumentPhSyncStatusChangedEvent>(documentPhSyncStatusChangedSubscriptionToken);
            EventSystem.Unsubscribe<DocumentChangedEvent>(documentChangedSubscriptionToken);
            EventSystem.Unsubscribe<EetTabPageVisibilityChangedEvent>(eetTabPageChangedSubscriptionToken);
            return base.ExecuteFinalizeViewModel();
        }

        /// <summary>
        /// async void override: the property check and flag test run synchronously inside the
        /// raising setter, so ChangeIsTerminalUsedWithoutResolve's flag is still set when it is
        /// read.
        /// </summary>
        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(IsSelectedPaymentTerminalUsed))
            {
                if (!DoNotResolveIsTerminalUsedChange)
                {
                    await ResolveIsTerminalUsedChange();
                }
            }
        }

        #region PRIVATE METHODS

        /// <summary>
        /// A null operation id returns null without resolving the repository.
        /// </summary>
        private string GetOperationCode(int? operationPhId)
        {
            return operationPhId == null ? null : ContainerProvider.Resolve<OperationRepository>().GetOperationCodeByPhId(operationPhId.Value);
        }

        /// <summary>
        /// Saves the old symbol and status, then under SyncTypeEnum.MPohoda requires an active
        /// numerical series for the document date and type. An online series merges with the server
        /// copy, writes the new values, exports and persists. On any failure, including the early
        /// return after a shown server error, the finally block restores the old values and sets
        /// the toggle to the opposite of newIsTerminalUsed.
        /// </summary>
        private async Task SetPaymentTerminalStatus(PaymentTerminalStatusEnum paymentTerminalStatus, string variableSymbol = null, bool newIsTerminalUsed = false)
        {
            IsBusy = true;

            try
            {
                if (Document == null)
                    return;

                if (SelectedDocumentPayment == null)
                    return;

                string oldVariableSymbol = SelectedDocumentPayment.VariableSymbol;
                PaymentTerminalStatusEnum oldTerminalStatus = SelectedDocumentPayment.PaymentTerminalStatus;

                bool successfullyChanged = false;

                try
                {
                    bool sendDocumentToMph = false;

                    if (Settings.SyncType == SyncTypeEnum.MPohoda)
                    {
                        NumericalSeriesMphRepository numericalSeriesMphRepository = ContainerProvider.Resolve<NumericalSeriesMphRepository>();
                        NumericalSeriesMph activeNumSeries = numericalSeriesMphRepository.GetActiveNumericalSerie(Document.Date.DateTime, Document.DocumentType);
                        // A missing series throws, which the catch turns into a logged error and a
                        // dialog, followed by rollback.
                        if (activeNumSeries == null)
                            throw new Exception(numericalSeriesMphRepository.GetNoActiveNumSeriesError(Document.Date));

                        sendDocumentToMph = activeNumSeries.IsOnline;
                    }

                    SaleVoucherMphSyncManager documentMphExportManager = null;

                    if (sendDocumentToMph)
                    {
                        documentMphExportManager = new SaleVoucherMphSyncManager();                        
                        SynchronizationInfo synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
                        documentMphExportManager.Initialize(synchronizationInfo);

                        Document mergedDocument = await documentMphExportManager.CheckAndMergeDocumentWithServerVersion(Document, false);
                        // Returning here leaves successfullyChanged false, so the finally block
                        // still rolls the payment and toggle back.
                        if (await documentMphExportManager.GetAndShowMphServerErrorFromMergedDocument(mergedDocument, sendDocumentToMph))
                            return;

                        if (mergedDocument != null)
                        {
                            // Keeps the same payment selected by position, e.g. the second payment
                            // gives index 1 and maps to the merged document's second payment; an
                            // index of -1 or a shorter merged list gives null and keeps the old
                            // instance.
                            int selectedPaymentIndex = Document.Payments.ToList().IndexOf(SelectedDocumentPayment);
                            // Assigning Document runs its setter, so totals, notifications and the
                            // toolbar refresh follow the merged copy.
                            Document = mergedDocument;
                            SelectedDocumentPayment = mergedDocument.Payments.ElementAtOrDefault(selectedPaymentIndex) ?? SelectedDocumentPayment;
                        }
                    }

                    // A null symbol from the dialog paths overwrites any symbol the payment held
                    // before.
                    SelectedDocumentPayment.VariableSymbol = variableSymbol;
                    SelectedDocumentPayment.PaymentTerminalStatus = paymentTerminalStatus;

                    if (sendDocumentToMph)
                        Document = await documentMphExportManager.ProcessDocumentExportAsync(Document);
                    

                    ContainerProvider.Resolve<IDocumentRepository<Document, DocumentItem>>().UpdateDocumentWithRelatedEntities(Document);
                    successfullyChanged = true;
                }
                catch (Exception ex)
                {
                    ExceptionService.LogException(ex);
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, string.Format(Strings.PaymentTerminalStatusChangeFailed, ex.Message), Strings.Ok);
                }
                finally
                {
                    if (!successfullyChanged)
                    {
                        // Rollback writes to whichever payment is selected at this point, which
                        // after a merge is the merged document's payment.
                        SelectedDocumentPayment.VariableSymbol = oldVariableSymbol;
                        SelectedDocumentPayment.PaymentTerminalStatus = oldTerminalStatus;
                        ChangeIsTerminalUsedWithoutResolve(!newIsTerminalUsed);
                    }

                    // Raised on success and failure alike because both the status and the selected
                    // payment may have changed.
                    RaisePropertyChanged(nameof(IsSelectedPaymentTerminalStatusChangeEnabled));
                }

                if (successfullyChanged)
                {
                    ChangeIsTerminalUsedWithoutResolve(newIsTerminalUsed);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The flag is raised around the assignment so that OnPropertyChanged skips
        /// ResolveIsTerminalUsedChange; assigning the current value raises nothing.
        /// </summary>
        private void ChangeIsTerminalUsedWithoutResolve(bool isUsed)
        {
            DoNotResolveIsTerminalUsedChange = true;
            IsSelectedPaymentTerminalUsed = isUsed;
            DoNotResolveIsTerminalUsedChange = false;
        }

        /// <summary>
        /// A null payment or an empty cache gives null; matching is left to
        /// FirstOrDefaultByPaymentIdentifier.
        /// </summary>
        private PaymentMethod GetSelectedPaymentMethod(DocumentPayment selecteDocumentPayment)
        {
            if (selecteDocumentPayment == null || PaymentMethods == null)
                return null;

            return PaymentMethods.FirstOrDefaultByPaymentIdentifier(selecteDocumentPayment);
        }

        /// <summary>
        /// The VAT recapitulation shows only when the base class allows it and the document is of
        /// the SaleVoucher type.
        /// </summary>
        protected override bool GetIsVatRecapitulationVisible()
        {
            return base.GetIsVatRecapitulationVisible() && IsSaleVoucher;
        }

        #endregion
    }
}
