/*
 * Runs the payment page that completes a cash-box document. It holds the document being paid and
 * lets the user pick an operation, a business partner, a printer and a print format, then saves,
 * prints and optionally exports the document to the server. Finishing flows from
 * ExecuteFinishDocumentCommand through ProcessSaveDocument (check, then prepare) into
 * FinishDocument and SaveDocument. SaveDocument inserts or updates either through the MPohoda sync
 * manager or through the local document service, chosen by SyncType and the active numerical
 * series. Printer choices are written to SelectedPrinterSettingsCache only once IsInitialized is
 * true, and RestorePrinterSettings reapplies cached choices during initialization. Repositories,
 * settings, lists and flags are loaded lazily and then cached in fields, and derived classes
 * supply payment methods, the printable, document conversion and visibility flags.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.DefaultSellingPrice;
using ralsaLio.Services.Documents;
using ralsaLio.Services.Print;
using ralsaLio.Services.RecordCountService;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Views;
using ralsaLio.Xml;
using Velsara.Print.Constants;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavigationParameters = Prism.Navigation.NavigationParameters;
using PrinterPort = Velsara.Print.Constants.PrinterPort;

namespace ralsaLio.ViewModels.CashBoxPayment {
    /// <summary>
    /// The type parameters bind together the document, its item type, the repository that stores
    /// it, and the AppCenter event parameters logged when the document is finished. The event
    /// parameters type is built with Activator.CreateInstance(type, doc), so it needs a public
    /// constructor that accepts the document.
    /// </summary>
    public abstract class CashBoxPaymentPageViewModelBase<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams> : EditableViewModelBase, IViewModelWithNavigationService
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentRepository : DocumentRepositoryBase<TDocument, TDocumentItem>
        where TDocumentCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<TDocument, TDocumentItem> {
        #region Private fields

        /// <summary>
        /// Stays false until ExecuteInitializeViewModel has applied the default and restored
        /// printer settings. The printer, format, culture and automatic-print setters check it so
        /// that these startup assignments are not written back into SelectedPrinterSettingsCache.
        /// </summary>
        protected bool IsInitialized;
        /// <summary>
        /// Created in the constructor and released in Destroy. Without the unsubscribe, a destroyed
        /// page would keep reacting to hardware keys.
        /// </summary>
        private readonly SubscriptionToken keyboardListenerToken;

        /// <summary>
        /// Each repository is resolved from the container on first access through its property and
        /// then reused.
        /// </summary>
        private TDocumentRepository documentRepository;
        private NumericalSeriesMphRepository numericalSeriesMphRepository;
        private SynchronizationHistoryRepository synchronizationHistoryRepository;

        private Company company;
        private Settings settings;
        private List<PaymentMethod> paymentMethods;
        private List<Operation> operations;
        /// <summary>
        /// A value of -1 is a selectable entry that SetOperationToDocument turns into null on the
        /// document. Null means nothing is selected.
        /// </summary>
        private int? selectedOperationPhId;
        private TDocument document;
        private bool isAutomaticPrintAllowed;
        private CultureInfo selectedPrintCultureInfo;
        private IEnumerable<ComboListItem> cultureInfoList;
        private Printer selectedPrinter;
        private IEnumerable<Printer> printerList;
        private PrinterType printProtocol;
        private IEnumerable<ComboListItem> printFormats;
        private PrintFormat selectedPrintFormat;
        private IEnumerable<SellingPrice> sellingPrices;
        /// <summary>
        /// Holds three states: null means not computed yet, or the last computation threw.
        /// Otherwise it keeps the result of the numerical-series lookup in SyncDocumentWithMph.
        /// </summary>
        private bool? syncDocumentWithMph;
        /// <summary>
        /// Null until the first read of IsDocumentInDb queries the repository. After an insert or
        /// delete it is refreshed from the database.
        /// </summary>
        private bool? isDocumentInDb;

        #endregion

        #region Public properties

        public abstract bool AreSaleVoucherTypeDependentFieldsVisible { get; }
        public abstract bool IsDepositOrWithdrawal { get; }
        public abstract bool AreMultiplePaymentsSupported { get; }
        public abstract bool IsRefundAmountVisible { get; }
        public abstract bool CanAddBusinessPartner { get; }
        public abstract bool IsChangeToOtherDocumentSupported { get; }
        protected abstract string OtherDocumentNavigationName { get; }
        protected abstract string DocumentNameSecondGramaticalCase { get; }
        protected abstract bool CanSendToMPh { get; }

        /// <summary>
        /// Both checks are true when TDocument is the named document class or a type that class
        /// derives from, because IsAssignableFrom is called on TDocument.
        /// </summary>
        public bool IsSaleVoucher => typeof(TDocument).IsAssignableFrom(typeof(Models.Documents.SaleVoucher.Document));
        public bool IsIssueSlip => typeof(TDocument).IsAssignableFrom(typeof(Models.Documents.IssueSlip.IssueSlip));

        public abstract string Title { get; }

        public abstract string SaveButtonText { get; }

        public INavigationService NavigationService { get; }

        protected TDocumentRepository DocumentRepository => documentRepository ?? (documentRepository = ContainerProvider.Resolve<TDocumentRepository>());

        private NumericalSeriesMphRepository NumericalSeriesMphRepository =>
            numericalSeriesMphRepository ?? (numericalSeriesMphRepository = ContainerProvider.Resolve<NumericalSeriesMphRepository>());

        private SynchronizationHistoryRepository SynchronizationHistoryRepository =>
            synchronizationHistoryRepository ?? (synchronizationHistoryRepository = ContainerProvider.Resolve<SynchronizationHistoryRepository>());

        /// <summary>
        /// Read once from CompanyCacheProvider.ActiveCompany. A later change of the active company
        /// is not seen by this instance.
        /// </summary>
        public Company Company => company ?? (company = CompanyCacheProvider.ActiveCompany);

        /// <summary>
        /// On first access it subscribes OnSettingsPropertyChanged to the cached Settings object.
        /// Destroy removes the handler again. Because the field is cached, the handler is attached
        /// only once.
        /// </summary>
        public Settings Settings {
            get {
                if (settings != null) return settings;

                settings = CompanyCacheProvider.Settings;
                settings.PropertyChanged += OnSettingsPropertyChanged;
                return settings;
            }
        }

        /// <summary>
        /// The getter calls the abstract GetPaymentMethods once. The setter raises change
        /// notifications for both derived lists, because they are computed from PaymentMethods on
        /// every read.
        /// </summary>
        public List<PaymentMethod> PaymentMethods {
            get => paymentMethods ?? (paymentMethods = GetPaymentMethods());
            set {
                paymentMethods = value;
                RaisePropertyChanged(nameof(OfferedPaymentMethods));
                RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
            }
        }

        /// <summary>
        /// The true argument asks GetOfferedPaymentMethods to include the method used in the
        /// payment being edited. CountOfPaymentMethodsAvailableToUseInNewPayment passes false. In
        /// this base class both return empty lists, so the count is 0 unless a derived class
        /// overrides the method.
        /// </summary>
        public List<PaymentMethod> OfferedPaymentMethods => GetOfferedPaymentMethods(true);

        protected int CountOfPaymentMethodsAvailableToUseInNewPayment => GetOfferedPaymentMethods(false)?.Count ?? 0;

        public List<Operation> Operations {
            get => operations ?? (operations = ContainerProvider.Resolve<OperationRepository>().GetOperations());
            set {
                operations = value;
                RaisePropertyChanged(nameof(AreOperationsVisible));
                RaisePropertyChanged(nameof(Operations));
            }
        }

        /// <summary>
        /// Setting a non-null id also stores it in the "OperationId" application property, which
        /// SetSelectedOperationId reads to preselect the operation later. It copies the id onto the
        /// document only when operations are in use. Setting null clears the selection but stores
        /// nothing.
        /// </summary>
        public int? SelectedOperationPhId {
            get => selectedOperationPhId;
            set {
                if (selectedOperationPhId == value) return;

                selectedOperationPhId = value;

                if (selectedOperationPhId.HasValue) {
                    ApplicationProperty.SavePropertyValue("OperationId", selectedOperationPhId);

                    if (Document != null && Settings.IsOperationUsed) {
                        Document.Operation = selectedOperationPhId;
                    }
                }

                RaisePropertyChanged(nameof(SelectedOperationPhId));
            }
        }

        /// <summary>
        /// Operations are offered only when the list is non-empty and the company settings enable
        /// them.
        /// </summary>
        public bool AreOperationsVisible =>
            Operations != null && Operations.Any() && Settings.IsOperationUsed;

        /// <summary>
        /// The handler is moved from the old document to the new one, so only the current document
        /// drives TotalPriceAmount and the business-partner properties. DoAfterDocumentSet runs
        /// before SetSelectedOperationId. SetSelectedOperationId can write the chosen operation
        /// back onto the new document through the SelectedOperationPhId setter.
        /// </summary>
        public TDocument Document {
            get => document;
            set {
                if (document != null) {
                    document.PropertyChanged -= OnDocumentPropertyChanged;
                }

                document = value;
                RaisePropertyChanged(nameof(Document));
                RaisePropertyChanged(nameof(BusinessPartnerIconName));
                RaisePropertyChanged(nameof(IsBusinessPartnerSelected));

                if (document != null) {
                    document.PropertyChanged += OnDocumentPropertyChanged;
                }

                DoAfterDocumentSet();
                RaisePropertyChanged(nameof(TotalPriceAmount));
                RaisePropertyChanged(nameof(BusinessPartnerIconName));
                SetSelectedOperationId();
            }
        }

        /// <summary>
        /// Uses the "N" format in the current culture, so a total of 1234.5 shows as "1,234.50"
        /// under an English culture. With no document it formats zero the same way.
        /// </summary>
        public string TotalPriceAmount => ((DocumentBase<TDocumentItem>) Document)?.TotalPrice.ToString("N") ?? decimal.Zero.ToString("N");

        /// <summary>
        /// Setting this also refreshes the printer picker and the format picker, since both depend
        /// on it. The value is cached only after initialization.
        /// </summary>
        public bool IsAutomaticPrintAllowed {
            get => isAutomaticPrintAllowed;
            set {
                isAutomaticPrintAllowed = value;

                if (IsInitialized) {
                    SelectedPrinterSettingsCache.SetIsAutomaticPrintAllowed(value);
                }

                RaisePropertyChanged(nameof(IsAutomaticPrintAllowed));
                RaisePropertyChanged(nameof(ShowPrinterPicker));
                RaisePropertyChanged(nameof(IsPrintFormatVisible));
            }
        }

        /// <summary>
        /// The first read defaults to the first entry of CultureInfoList. Each ComboListItem
        /// carries its CultureInfo in Id. A cached culture name is stored only when the value is
        /// non-null and initialization is done.
        /// </summary>
        public CultureInfo SelectedPrintCultureInfo {
            get {
                return selectedPrintCultureInfo ?? (selectedPrintCultureInfo = (CultureInfo) CultureInfoList?.FirstOrDefault()?.Id);
            }
            set {
                if (selectedPrintCultureInfo == value) {
                    return;
                }

                selectedPrintCultureInfo = value;

                if (IsInitialized && value != null) {
                    SelectedPrinterSettingsCache.SetCultureName(value.Name);
                }

                RaisePropertyChanged();
            }
        }

        public virtual bool IsPrintReportTypeVisible => false;

        public IEnumerable<ComboListItem> CultureInfoList => cultureInfoList ?? (cultureInfoList = Lists.CultureInfoList());

        /// <summary>
        /// The default is a JSON round-trip copy of the company's cached printer, so this view
        /// model works on its own instance. After initialization, choosing a printer also adopts
        /// that printer's format and caches the printer id.
        /// </summary>
        public Printer SelectedPrinter {
            get {
                return selectedPrinter ?? (selectedPrinter = JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(CompanyCacheProvider.Printer)));
            }
            set {
                if (selectedPrinter == value) {
                    return;
                }

                selectedPrinter = value;

                if (IsInitialized && value != null) {
                    SelectedPrintFormat = value.Format;
                    SelectedPrinterSettingsCache.SetPrinterId(value.Id);
                }

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsPrintFormatVisible));
            }
        }

        /// <summary>
        /// Loaded once from PrinterRepository, ordered by alias, into a list.
        /// </summary>
        public IEnumerable<Printer> PrinterList {
            get {
                return printerList ??
                    (printerList = new List<Printer>(ContainerProvider.Resolve<PrinterRepository>().GetAllOrderedByAlias()));
            }
            set {
                printerList = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ShowPrinterPicker));
            }
        }

        public bool ShowPrinterPicker => PrinterList.Any() && IsAutomaticPrintAllowed;

        public PrinterType PrintProtocol {
            get {
                return printProtocol;
            }
            set {
                if (printProtocol == value) {
                    return;
                }

                printProtocol = value;
                RaisePropertyChanged();
            }
        }

        public IEnumerable<ComboListItem> PrintFormats => printFormats ?? (printFormats = Lists.PrintFormats());

        /// <summary>
        /// Format selection is shown only when automatic printing is on and the selected printer
        /// uses the PDF port. SelectedPrinter is never null here because its getter falls back to
        /// the cached default.
        /// </summary>
        public bool IsPrintFormatVisible => PrinterList.Any() && IsAutomaticPrintAllowed && SelectedPrinter.Port == PrinterPort.PDF;

        public PrintFormat SelectedPrintFormat {
            get {
                return selectedPrintFormat;
            }
            set {
                if (selectedPrintFormat == value) {
                    return;
                }

                selectedPrintFormat = value;

                if (IsInitialized) {
                    SelectedPrinterSettingsCache.SetPrinterFormat(value);
                }
                RaisePropertyChanged();
            }
        }

        public string BusinessPartnerIconName => ((DocumentBase<TDocumentItem>) Document)?.BusinessPartnerId != null ? ImageConstants.BusinessPartnerSelected : ImageConstants.BusinessPartnerUnselected;

        public bool IsBusinessPartnerSelected => ((DocumentBase<TDocumentItem>) Document)?.BusinessPartnerId != null;

        /// <summary>
        /// The selling price currently applied. It is set from navigation parameters and compared
        /// before changes, so an unchanged price does not publish SetSellingPriceEvent again.
        /// </summary>
        private Guid SellingPriceId { get; set; }

        /// <summary>
        /// Returned as a callback that raises a Settings change, so bindings on Settings re-read
        /// after an address is set.
        /// </summary>
        public Action DoAfterAddressSet => () => RaisePropertyChanged(nameof(Settings));

        public Action DoAfterSuffixAdded => null;

        /// <summary>
        /// Computed once per instance. For any sync type other than MPohoda it is false. For
        /// MPohoda it looks up the active numerical series for the document's date and type and
        /// returns that series' IsOnline flag. With no active series it resets the cache to null,
        /// so the next read tries again, and throws with the repository's error text. It reads
        /// Document, so it needs a document when MPohoda is used.
        /// </summary>
        public bool SyncDocumentWithMph {
            get {
                if (syncDocumentWithMph != null) {
                    return syncDocumentWithMph.Value;
                }

                syncDocumentWithMph = false;

                if (Settings.SyncType != SyncTypeEnum.MPohoda) {
                    return syncDocumentWithMph.Value;
                }

                var numSerie = NumericalSeriesMphRepository.GetActiveNumericalSerie(Document.Date.DateTime, Document.DocumentType);
                if (numSerie == null) {
                    syncDocumentWithMph = null;
                    throw new Exception(NumericalSeriesMphRepository.GetNoActiveNumSeriesError(Document.Date));
                }

                syncDocumentWithMph = numSerie.IsOnline;
                return syncDocumentWithMph.Value;
            }
        }

        /// <summary>
        /// The first read queries the repository and raises IsDocumentInDb and busy-state
        /// notifications. Those notifications re-evaluate ChangeToOtherDocumentCommand, and through
        /// OnPropertyChanged they also refresh IsChangeToOtherDocumentSupported. The setter raises
        /// the same notifications only when the value actually changes.
        /// </summary>
        public bool IsDocumentInDb {
            get {
                if (isDocumentInDb == null) {
                    isDocumentInDb = GetIsDocumentInDb();
                    RaisePropertyChanged(nameof(IsDocumentInDb));
                    RaiseIsFormBusyChanged();
                }

                return isDocumentInDb.Value;
            }
            set {
                if (isDocumentInDb == value) {
                    return;
                }

                isDocumentInDb = value;
                RaisePropertyChanged(nameof(IsDocumentInDb));
                RaiseIsFormBusyChanged();
            }
        }

        /// <summary>
        /// IsDocumentFinished is set only after save, printing and export all complete.
        /// IsDocumentFinishing is true from the start of ExecuteFinishDocumentCommand until its
        /// finally block.
        /// </summary>
        protected bool IsDocumentFinished { get; set; }
        protected bool IsDocumentFinishing { get; set; }

        #endregion

        #region Ctors

        /// <summary>
        /// Subscribes to hardware keyboard events for this instance's lifetime. Escape, Back and
        /// Enter are handled in OnKeyboardInputChanged.
        /// </summary>
        protected CashBoxPaymentPageViewModelBase(INavigationService navigationService) {
            NavigationService = navigationService;

            keyboardListenerToken = EventSystem.Subscribe<KeyboardListenerEvent, AcceptedHardwareKeyboardCharactersEnum>(OnKeyboardInputChanged);
        }

        /// <summary>
        /// Printer settings are applied before IsInitialized becomes true. As a result, neither the
        /// defaults nor the restored values are written back into SelectedPrinterSettingsCache.
        /// </summary>
        protected override Task ExecuteInitializeViewModel() {
            DependencyService.Get<IApplicationService>().SetSoftInputModePan();
            InitializePrinterSettings();

            IsInitialized = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Switches the soft input mode back to resize, undoing the pan mode set on initialization.
        /// </summary>
        protected override Task ExecuteFinalizeViewModel() {
            DependencyService.Get<IApplicationService>().SetSoftInputModeResize();
            return base.ExecuteFinalizeViewModel();
        }

        public override Task ExecuteSaveViewModelState() => Task.CompletedTask;

        #endregion

        #region Commands

        #region FinishDocumentCommand

        private DelegateCommand finishDocumentCommand;

        public DelegateCommand FinishDocumentCommand => finishDocumentCommand ??
            (finishDocumentCommand = new DelegateCommand(ExecuteFinishDocumentCommand, CanExecuteFinishDocumentCommand));

        /// <summary>
        /// This is async void, started by the command and by the Enter key. A failed save shows an
        /// error dialog only when the result asks for one. A false result from
        /// AdditionalDocumentProcessing stops before printing but after the created event is
        /// logged. Any exception ends with a dialog. The page navigates back only after printing
        /// and export have run, and PrintDocument and SynchronizeDocumentWithPh report their own
        /// failures without throwing here.
        /// </summary>
        protected virtual async void ExecuteFinishDocumentCommand() {
            IsBusy = true;
            IsDocumentFinishing = true;

            try {
                // The two false arguments mean the refund amount is not ignored and
                // payment-terminal processing is not skipped during the pre-save check.
                // FinishDocument performs the actual save.
                var saveResult = await ProcessSaveDocument(false, false, FinishDocument);
                if (!saveResult.Success) {
                    if (saveResult.ShowError) {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            string.Format(Strings.SaveDocumentFailed, DocumentNameSecondGramaticalCase, saveResult.ErrorMessage),
                            Strings.Ok);
                    }

                    return;
                }

                var newDocument = saveResult.SavedDocument;
                // Derived classes can run extra steps on the saved document and return false to
                // stop before printing and export. In that case the page stays open.
                var proceed = await AdditionalDocumentProcessing(newDocument);

                LogInfoAboutFinishedDocument(newDocument);

                if (!proceed) {
                    return;
                }

                await PrintDocument();
                await SynchronizeDocumentWithPh();

                IsDocumentFinished = true;
            } catch (Exception e) {
                ExceptionService.LogException(e);

                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.Error,
                    string.Format(Strings.FinishDocumentFailed, DocumentNameSecondGramaticalCase, e.Message),
                    Strings.Ok);

                return;
            } finally {
                // Runs on every exit path, including the early returns. Cached printer choices
                // therefore apply only until a finish attempt ends.
                SelectedPrinterSettingsCache.DeleteCachedSettings();

                IsBusy = false;
                BusyMessage = string.Empty;

                IsDocumentFinishing = false;
            }

            // These parameters are handed to the page the user returns to. This point is reached
            // only when the finish completed without an early return.
            var navParams = new NavigationParameters { { "InitializeCashBox", true }, { "AllowNavigationAfterDocumentSave", null } };

            await NavigationService.NavigateBackAsync(navParams);
        }

        protected virtual Task<bool> AdditionalDocumentProcessing(TDocument newDocument) => Task.FromResult(true);

        private void LogInfoAboutFinishedDocument(TDocument doc) {
            AppCenterEventService.InvokeEvent(GetAppCenterDocumentCreatedEventParams(doc));
        }

        /// <summary>
        /// The event parameters are created through their constructor that takes the document, then
        /// filled with document-specific extras through SetAdditionalParams.
        /// </summary>
        private TDocumentCreatedEventParams GetAppCenterDocumentCreatedEventParams(TDocument doc) {
            var eventParams = (TDocumentCreatedEventParams) Activator.CreateInstance(typeof(TDocumentCreatedEventParams), doc);
            eventParams.SetAdditionalParams(doc);

            return eventParams;
        }

        protected virtual bool CanExecuteFinishDocumentCommand() => !IsBusy;

        #endregion

        #region ChangeToOtherDocumentCommand

        private DelegateCommand changeToOtherDocumentCommand;

        /// <summary>
        /// ObservesProperty re-evaluates CanExecute whenever IsBusy or IsDocumentInDb changes, so
        /// the command disables itself once the document has been saved.
        /// </summary>
        public DelegateCommand ChangeToOtherDocumentCommand => changeToOtherDocumentCommand ??
            (changeToOtherDocumentCommand = new DelegateCommand(ExecuteChangeToOtherDocument, CanExecuteChangeToOtherDocument).ObservesProperty(() => IsBusy).ObservesProperty(() => IsDocumentInDb));

        private bool CanExecuteChangeToOtherDocument() => !IsBusy && !IsDocumentInDb;

        /// <summary>
        /// The id of the current top page is captured before navigating, because navigation pushes
        /// the other document's page on top. Afterwards that page is found by id and removed, so
        /// going back skips this payment page. The code expects MainPage to be a RootPage whose
        /// Detail is a NavigationPage.
        /// </summary>
        protected async void ExecuteChangeToOtherDocument() {
            var currentPageId = (((RootPage) Application.Current.MainPage)?.Detail as NavigationPage)?.CurrentPage.Id;
            
            var docToAdd = ConvertDocument();

            var navParams = new NavigationParameters { { "Document", docToAdd } };
            await NavigationService.NavigateToAsync(OtherDocumentNavigationName, navParams, false);

            var currentPage = ((NavigationPage)((RootPage)Application.Current.MainPage)?.Detail)?.Navigation.NavigationStack.FirstOrDefault(x => x.Id == currentPageId);

            if (currentPage != null) {
                ((NavigationPage) (((RootPage) Application.Current.MainPage)?.Detail)).Navigation.RemovePage(currentPage);
            }
        }

        /// <summary>
        /// Builds the object passed as the "Document" parameter to the page named by
        /// OtherDocumentNavigationName.
        /// </summary>
        protected abstract object ConvertDocument();

        #endregion
        #region CancelCashBoxPaymentCommand

        private DelegateCommand cancelCashBoxPaymentCommand;

        public DelegateCommand CancelCashBoxPaymentCommand => cancelCashBoxPaymentCommand ??
            (cancelCashBoxPaymentCommand = new DelegateCommand(ExecuteCancelCashBoxPayment, CanExecuteCancelCashBoxPayment).ObservesProperty(() => IsBusy));

        private bool CanExecuteCancelCashBoxPayment() => !IsBusy;

        protected async void ExecuteCancelCashBoxPayment() {
            await NavigationService.NavigateBackAsync();
        }

        #endregion

        #region SelectBusinessPartnerCommand

        private DelegateCommand selectBusinessPartnerCommand;

        /// <summary>
        /// This command does not observe IsBusy. CustomIsBusySetter refreshes its CanExecute
        /// instead.
        /// </summary>
        public DelegateCommand SelectBusinessPartnerCommand => selectBusinessPartnerCommand ??
            (selectBusinessPartnerCommand = new DelegateCommand(ExecuteSelectBusinessPartner, CanExecuteSelectBusinessPartner));

        private bool CanExecuteSelectBusinessPartner() => !IsBusy;

        private async void ExecuteSelectBusinessPartner() {
            await NavigationService.NavigateToAsync("AddressBookTransferPage", new NavigationParameters {{ "AllowNavigationAfterDocumentSave", null }});
        }

        #endregion

        #region DocumentPrintPreviewCommand

        private DelegateCommand documentPrintPreviewCommand;

        public DelegateCommand DocumentPrintPreviewCommand => documentPrintPreviewCommand ??
            (documentPrintPreviewCommand = new DelegateCommand(ExecuteDocumentPrintPreview, CanExecuteDocumentPrintPreview));

        private bool CanExecuteDocumentPrintPreview() => !IsBusy;

        /// <summary>
        /// Builds the printable once and then picks a preview path from the selected printer's port
        /// and the chosen format.
        /// </summary>
        private async void ExecuteDocumentPrintPreview() {
            var printable = GetPrintable();

            // A4 on PDF or system printers is previewed as an exported PDF. Every other
            // combination uses the receipt preview page.
            if (SelectedPrinter.Port.In(PrinterPort.PDF, PrinterPort.OS) && SelectedPrintFormat == PrintFormat.A4) {
                try {
                    var pdfPrinter = new PdfPrinter {
                        Port = SelectedPrinter.Port,
                        Format = SelectedPrintFormat
                    };

                    // The export runs under the "PrintPreviewButton" control id. Failures are
                    // logged and shown as a notification instead of a dialog.
                    await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => DependencyService.Get<IExportService>().ExportAsPdf(printable, true, false, pdfPrinter), "PrintPreviewButton");
                }
                catch (Exception e) {
                    ExceptionService.LogException(e);
                    DependencyService.Get<IDialogService>().ShowNotification(e.Message);
                }
            } else {
                // Receipt-style preview: the printable is rendered for the selected printer and
                // passed to PrintPreviewPage.
                var paragon = RalsaLioPrintHelper.GetParagonForPreview(printable, SelectedPrinter);

                var navParams = new NavigationParameters { { "PrintPreview", paragon }, { "AllowNavigationAfterDocumentSave", null } };
                await NavigationService.NavigateToAsync("PrintPreviewPage", navParams);
            }
        }

        #endregion

        #region UnselectBusinessPartnerCommand

        private DelegateCommand unselectBusinessPartnerCommand;

        public DelegateCommand UnselectBusinessPartnerCommand => unselectBusinessPartnerCommand ??
            (unselectBusinessPartnerCommand = new DelegateCommand(ExecuteUnselectBusinessPartner, CanExecuteUnselectBusinessPartner).ObservesProperty(() => IsBusy));

        private bool CanExecuteUnselectBusinessPartner() => !IsBusy;

        /// <summary>
        /// After the user confirms, the document gets an empty BusinessPartner instead of null. The
        /// selling price is reset to the default or basic one without comparing it to the current
        /// price, so the change event and notification fire even when the price stays the same.
        /// </summary>
        private async void ExecuteUnselectBusinessPartner() {
            var shouldChangeBusinessPartner = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                Strings.Question,
                Strings.ChangeBusinessPartnerInDocument,
                Strings.Yes,
                Strings.No);

            if (!shouldChangeBusinessPartner) {
                return;
            }

            Document.SetBusinessPartner(new BusinessPartner());

            DoAfterDocumentSet();

            var defaultSellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(Settings.SyncType).GetDefaultOrBasicSellingPrice();
            await SetSellingPriceId(defaultSellingPrice.Id, false);
        }

        #endregion

        #endregion

        #region Private methods

        protected abstract List<PaymentMethod> GetPaymentMethods();

        protected virtual void DoAfterDocumentSet() { }

        /// <summary>
        /// Only the BusinessPartnerId and TotalPrice changes are mapped to this view model's
        /// derived properties. All other document changes are left to overriding classes.
        /// </summary>
        protected virtual void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName.Equals(nameof(Document.BusinessPartnerId))) {
                RaisePropertyChanged(nameof(BusinessPartnerIconName));
                RaisePropertyChanged(nameof(IsBusinessPartnerSelected));
                return;
            }

            if (e.PropertyName.Equals(nameof(Document.TotalPrice))) {
                RaisePropertyChanged(nameof(TotalPriceAmount));
            }
        }

        /// <summary>
        /// IsChangeToOtherDocumentSupported is abstract, and a derived class may compute it from
        /// IsDocumentInDb. So each IsDocumentInDb change also raises it.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args) {
            base.OnPropertyChanged(args);

            if (args.PropertyName.Equals(nameof(IsDocumentInDb))) {
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
        }

        protected virtual void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) { }

        /// <summary>
        /// Order matters here. Defaults come from the settings and from SelectedPrinter, which is
        /// the company printer on first access. Cached choices then override them.
        /// </summary>
        private void InitializePrinterSettings() {
            IsAutomaticPrintAllowed = Settings.IsAutomaticPrintAllowed;
            PrintProtocol = SelectedPrinter.Type;
            SelectedPrintFormat = SelectedPrinter.Format;
            RestorePrinterSettings();
        }

        /// <summary>
        /// Each cached value is applied only when present. A cached printer id that is no longer in
        /// PrinterList sets SelectedPrinter to null, which the getter then replaces with the
        /// company default copy. An unknown culture name likewise falls back to the first list
        /// entry.
        /// </summary>
        private void RestorePrinterSettings() {
            var previouslySelectedSettings = SelectedPrinterSettingsCache.GetCachedSettings();
            if (previouslySelectedSettings == null) {
                return;
            }

            if (!previouslySelectedSettings.SelectedPrinterId.IsEmpty()) {
                SelectedPrinter = PrinterList.FirstOrDefault(x => x.Id == previouslySelectedSettings.SelectedPrinterId);
            }

            if (previouslySelectedSettings.IsAutomaticPrintAllowed != null) {
                IsAutomaticPrintAllowed = previouslySelectedSettings.IsAutomaticPrintAllowed.Value;
            }

            if (previouslySelectedSettings.SelectedPrintFormat != null) {
                SelectedPrintFormat = previouslySelectedSettings.SelectedPrintFormat.Value;
            }

            if (!previouslySelectedSettings.SelectedCultureInfoName.IsNullOrWhiteSpace()) {
                SelectedPrintCultureInfo =
                    (CultureInfo) CultureInfoList.FirstOrDefault(x => ((CultureInfo) x.Id).Name == previouslySelectedSettings.SelectedCultureInfoName)?.Id;
            }
        }

        /// <summary>
        /// SelectBusinessPartnerCommand and FinishDocumentCommand do not observe IsBusy, so their
        /// enabled state is refreshed here whenever IsBusy is set.
        /// </summary>
        protected override void CustomIsBusySetter(bool value) {
            base.CustomIsBusySetter(value);

            SelectBusinessPartnerCommand.RaiseCanExecuteChanged();
            FinishDocumentCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keys are ignored while this view model is not visible. Escape and Back act like cancel,
        /// and Enter like finish, using the same CanExecute checks as the buttons.
        /// </summary>
        protected virtual void OnKeyboardInputChanged(AcceptedHardwareKeyboardCharactersEnum input) {
            if (!this.IsViewModelVisible()) {
                return;
            }

            switch (input) {
                case AcceptedHardwareKeyboardCharactersEnum.Escape:
                case AcceptedHardwareKeyboardCharactersEnum.Back:
                    if (CanExecuteCancelCashBoxPayment()) {
                        ExecuteCancelCashBoxPayment();
                    }

                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Enter:
                    if (CanExecuteFinishDocumentCommand()) {
                        ExecuteFinishDocumentCommand();
                    }

                    break;
            }
        }

        /// <summary>
        /// A null document from navigation leaves the current document in place.
        /// </summary>
        protected virtual void SetDocument(TDocument doc) {
            if (doc == null) {
                return;
            }

            Document = doc;
        }

        private void SetSelectedSellingPriceId(Guid id) {
            SellingPriceId = id;
        }

        private void SetSellingPrices(IEnumerable<SellingPrice> prices) {
            sellingPrices = prices;
        }

        /// <summary>
        /// CreatedBy is filled only for MPohoda sync with a logged-in user. Otherwise the document
        /// keeps its existing value.
        /// </summary>
        private void SetCreatedByToDocument() {
            if (Settings.SyncType == SyncTypeEnum.MPohoda && MphUserProvider.CurrentUser != null) {
                Document.CreatedBy = MphUserProvider.CurrentUser.Guid;
            }
        }

        private void SetCentreToDocument() {
            if (Settings.IsCenterUsed) {
                Document.Centre = Company.Centre;
            }
        }

        /// <summary>
        /// Writes the selection only when operations are enabled. The -1 entry becomes null. For
        /// example, a selected PhId of -1 leaves Document.Operation null, and 4 stores 4.
        /// </summary>
        private void SetOperationToDocument() {
            if (Settings.IsOperationUsed) {
                int? id = SelectedOperationPhId;
                if (id == -1) {
                    id = null;
                }

                Document.Operation = id;
            }
        }

        /// <summary>
        /// Later checks override earlier ones, and each applies only if the id exists in
        /// Operations. The order is the -1 entry, then the company default, then the stored
        /// "OperationId", then the document's own operation. Example: company 5, stored 7, document
        /// empty, all listed, gives 7; if the document carries 3, the result is 3.
        /// </summary>
        private void SetSelectedOperationId() {
            int? selectedOpPhId = null;

            if (Operations != null) {
                if (Operations.Any(i => i.PhId == -1)) {
                    selectedOpPhId = -1;
                }

                if (Company.Operation.HasValue && Operations.Any(i => i.PhId == Company.Operation.Value)) {
                    selectedOpPhId = Company.Operation.Value;
                }

                int? operationIdAppProperty = ApplicationProperty.GetPropertyValue<int>("OperationId");
                if (operationIdAppProperty.HasValue && Operations.Any(i => i.PhId == operationIdAppProperty.Value)) {
                    selectedOpPhId = operationIdAppProperty;
                }

                if (((DocumentBase<TDocumentItem>)Document)?.Operation != null && Operations.Any(i => i.PhId == Document.Operation.Value)) {
                    selectedOpPhId = Document.Operation.Value;
                }
            }

            SelectedOperationPhId = selectedOpPhId;
        }

        /// <summary>
        /// Changes the price only when a default exists and differs from the current one. This
        /// avoids a needless event and notification.
        /// </summary>
        private async Task SetDefaultSellingPriceId() {
            var defaultSellingPrice = ContainerProvider.Resolve<IDefaultSellingPriceService>(Settings.SyncType).GetDefaultOrBasicSellingPrice();
            if (defaultSellingPrice != null && SellingPriceId != defaultSellingPrice.Id) {
                await SetSellingPriceId(defaultSellingPrice.Id, false);
            }
        }

        /// <summary>
        /// Stores the id in the "SelectedSellingPriceId" application property. It then publishes
        /// SetSellingPriceEvent, whose flag says whether the price came from the business partner,
        /// and notifies the user.
        /// </summary>
        private async Task SetSellingPriceId(Guid sellingPriceId, bool isBusinessPartnerSellingPriceId) {
            SellingPriceId = sellingPriceId;
            await ApplicationProperty.SavePropertyValueAsync("SelectedSellingPriceId", SellingPriceId);

            EventSystem.Publish<SetSellingPriceEvent, bool>(isBusinessPartnerSellingPriceId);
            DependencyService.Get<IDialogService>().ShowNotification(Strings.SellingPriceWasChanged);
        }

        /// <summary>
        /// Reading PaymentMethods forces the lazy load. The base class offers no methods.
        /// </summary>
        protected virtual List<PaymentMethod> GetOfferedPaymentMethods(bool includePaymentMethodUsedInEditedPayment) {
            _ = PaymentMethods;
            return new List<PaymentMethod>();
        }

        /// <summary>
        /// The check runs first. If it fails, the caller gets a fresh result and saveDocumentFunc
        /// is never called. Otherwise the document gets CreatedBy, centre and operation before the
        /// save delegate runs. Exceptions are logged and their message is placed in ErrorMessage
        /// instead of being thrown.
        /// </summary>
        protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> ProcessSaveDocument(bool ignoreRefundAmount, bool skipPaymentTerminalProcessing, Func<Task<SaveDocumentResult<TDocument, TDocumentItem>>> saveDocumentFunc) {
            var result = new SaveDocumentResult<TDocument, TDocumentItem>();

            try {
                var checkOk = await CheckDocumentBeforeSave(ignoreRefundAmount, skipPaymentTerminalProcessing);

                if (!checkOk) {
                    return result;
                }

                PrepareDocumentBeforeSave();
                result = await saveDocumentFunc();
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Derived classes can veto the save through ProcessAdditionalOperationsBeforeDocumentSave.
        /// When the save runs, the document's application properties are cleared once SaveDocument
        /// returns, whatever its result.
        /// </summary>
        private async Task<SaveDocumentResult<TDocument, TDocumentItem>> FinishDocument() {
            var result = new SaveDocumentResult<TDocument, TDocumentItem>();

            try {
                var operationOk = await ProcessAdditionalOperationsBeforeDocumentSave();
                
                if (operationOk) {
                    result = await SaveDocument();
                    await ContainerProvider.Resolve<IDocumentAppPropertiesService>().ClearAppPropertiesAsync();
                }
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            }

            return result;
        }

        protected virtual Task<bool> ProcessAdditionalOperationsBeforeDocumentSave() {
            return Task.FromResult(true);
        }


        /// <summary>
        /// A missing document fails silently. Only documents not yet in the database are checked
        /// with CanCreateDocumentAsync, and a refusal is shown to the user. The two flags are
        /// unused here and exist for overrides.
        /// </summary>
        protected virtual async Task<bool> CheckDocumentBeforeSave(bool ignoreRefundAmount, bool skipPaymentTerminalProcessing) {
            if (Document == null) {
                return false;
            }

            if (!IsDocumentInDb) {
                var canCreateDocument = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().CanCreateDocumentAsync(Document.Items);
                if (!canCreateDocument) {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.CreateDocumentNotAllowed, Strings.Ok);
                    return false;
                }
            }

            return true;
        }

        private void PrepareDocumentBeforeSave() {
            SetCreatedByToDocument();
            SetCentreToDocument();
            SetOperationToDocument();
        }

        /// <summary>
        /// Updates when the document already exists in the database and inserts otherwise. The busy
        /// message is cleared in finally, even if the save fails.
        /// </summary>
        protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> SaveDocument() {
            var result = new SaveDocumentResult<TDocument, TDocumentItem>();
            BusyMessage = Strings.DocumentSaving;

            try {
                if (IsDocumentInDb) {
                    result = await UpdateDocument();
                } else {
                    result = await InsertDocument();
                }
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            } finally {
                BusyMessage = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// For MPohoda the insert runs inside the record-count processing scope. It goes to the
        /// online sync manager when the active series is online, and otherwise into the local
        /// database numbered by NumericalSeriesMph. Other sync types use NumericalSeries. The
        /// finally block re-queries existence, so IsDocumentInDb reflects the actual database state
        /// even after a failure.
        /// </summary>
        protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> InsertDocument() {
            var result = new InsertDocumentResult<TDocument, TDocumentItem>();

            try {
                if (Settings.SyncType == SyncTypeEnum.MPohoda) {
                    await ContainerProvider.Resolve<IAgendaRecordCountService<TDocument>>().ExecuteWithRecordCountProcessingEnabled(async () => {
                        if (SyncDocumentWithMph) {
                            var syncManager = ContainerProvider.Resolve<IDocumentMphSyncManager<TDocument, TDocumentItem>>();
                            syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                            result = await syncManager.InsertDocumentMphOnlineAsync(Document);
                        } else {
                            result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().InsertDocumentAsync<NumericalSeriesMph>(Document);
                        }
                    });
                } else {
                    result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().InsertDocumentAsync<NumericalSeries>(Document);
                }

                // Passes the stock quantities returned by the insert to the cash-box page view
                // model, if one exists.
                UpdateStockItemQuantitiesOnCashBoxPage(result.NewStockItemQuantities);
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            } finally {
                IsDocumentInDb = GetIsDocumentInDb();
            }

            return result;
        }

        /// <summary>
        /// Unlike insert and delete, the update does not run inside the record-count scope and does
        /// not refresh IsDocumentInDb.
        /// </summary>
        private async Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocument()
        {
            var result = new SaveDocumentResult<TDocument, TDocumentItem>();
            try {
                if (Settings.SyncType == SyncTypeEnum.MPohoda && SyncDocumentWithMph) {
                    var syncManager = ContainerProvider.Resolve<IDocumentMphSyncManager<TDocument, TDocumentItem>>();
                    syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                    result = await syncManager.UpdateDocumentMphOnlineAsync(Document);
                } else {
                    result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().UpdateDocumentAsync(Document);
                }
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Mirrors InsertDocument, but deletes and decreases the numerical series. It passes
        /// OldStockItemQuantities to the cash-box page, then re-queries existence in finally.
        /// </summary>
        protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> DeleteDocument()
        {
            var result = new DeleteDocumentResult<TDocument, TDocumentItem>();

            try {
                if (Settings.SyncType == SyncTypeEnum.MPohoda) {
                    await ContainerProvider.Resolve<IAgendaRecordCountService<TDocument>>().ExecuteWithRecordCountProcessingEnabled(async () => {
                        if (SyncDocumentWithMph) {
                            var syncManager = ContainerProvider.Resolve<IDocumentMphSyncManager<TDocument, TDocumentItem>>();
                            syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                            result = await syncManager.DeleteDocumentMphOnlineAsync(Document);
                        } else {
                            result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().DeleteDocumentAndDecreaseNumericalSeriesAsync<NumericalSeriesMph>(Document);
                        }
                    });
                } else {
                    result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().DeleteDocumentAndDecreaseNumericalSeriesAsync<NumericalSeries>(Document);
                }

                UpdateStockItemQuantitiesOnCashBoxPage(result.OldStockItemQuantities);
            } catch (Exception e) {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            } finally {
                IsDocumentInDb = GetIsDocumentInDb();
            }

            return result;
        }

        /// <summary>
        /// Without a document the answer is false. Otherwise the repository is asked whether a row
        /// with the document's id exists.
        /// </summary>
        private bool GetIsDocumentInDb() {
            if (Document == null) {
                return false;
            }

            return DocumentRepository.Exists(Document.Id);
        }

        private void UpdateStockItemQuantitiesOnCashBoxPage(Dictionary<Guid, decimal> newStockItemQuantities) {
            if (newStockItemQuantities != null) {
                ViewModelHelpers.GetViewModelInstance<CashBoxPageViewModel>(false)?.ActualizeDbQuantities(newStockItemQuantities);
            }
        }

        /// <summary>
        /// Printing runs only when automatic printing is enabled. Print errors are logged and shown
        /// as a notification, so a failed print still lets finishing continue to export and
        /// navigation.
        /// </summary>
        private async Task PrintDocument() {
            if (!IsAutomaticPrintAllowed) {
                return;
            }

            BusyMessage = Strings.DocumentPrinting;

            try {
                await RalsaLioPrintHelper.Print(GetPrintable(), GetSettingsForPrint());
            } catch (Exception e) {
                ExceptionService.LogException(e);
                DependencyService.Get<IDialogService>().ShowNotification(e.Message);
            } finally {
                BusyMessage = string.Empty;
            }
        }

        /// <summary>
        /// Prints with a JSON copy of the selected printer that carries the user's chosen format.
        /// The selected printer object itself keeps its own format.
        /// </summary>
        private Printer GetSettingsForPrint() {
            var settingsForPrint = JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(SelectedPrinter));
            settingsForPrint.Format = SelectedPrintFormat;

            return settingsForPrint;
        }

        protected abstract IPrintable GetPrintable();

        /// <summary>
        /// Export runs only when the settings ask to send documents immediately and the derived
        /// page allows it. It uses the next MServer synchronization number. When
        /// CreateCustomerSecured is set, a partner with PhId -1 is exported ahead of the document.
        /// The first message in the export result is shown as a warning.
        /// </summary>
        private async Task SynchronizeDocumentWithPh() {
            if (Settings.IsDocumentSendImmediately && CanSendToMPh) {
                Exception synchronizationException = null;
                int exceptionType = 0;

                try {
                    var progressMessage = new Progress<string>(progress => { BusyMessage = progress; });

                    var synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
                    synchronizationInfo.NextSynchronizationNumber = SynchronizationHistoryRepository.GetNextNumber(SyncTypeEnum.MServer);
                    synchronizationInfo.OverWriteDeviceId = false;

                    if (CompanyCacheProvider.Settings.CreateCustomerSecured) {
                        if (Document.BusinessPartnerId.HasValue) {
                            var businessPartner = ContainerProvider.Resolve<BusinessPartnerRepository>().Get((Guid) Document.BusinessPartnerId, DeletedRecord.Without);
                            if (businessPartner.PhId == -1) {
                                var exportManager = new AddressBookExportManager();
                                await exportManager.ProcessServerExportAsync(synchronizationInfo, new List<BusinessPartner> { businessPartner }, progressMessage);
                            }
                        }
                    }

                    var exportResult = await ContainerProvider.Resolve<IExportManagerBase<TDocument>>().ProcessServerExportAsync(synchronizationInfo, new List<TDocument> { Document }, progressMessage);

                    var warningMessage = exportResult.Messages.FirstOrDefault();
                    if (warningMessage != null) {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, warningMessage, Strings.Ok);
                    }
                } catch (SynchronizationException e) {
                    synchronizationException = e;
                    exceptionType = 1;
                } catch (Exception e) {
                    synchronizationException = e;
                    exceptionType = 2;
                }

                switch (exceptionType) {
                    case 1: {
                        var ex = (SynchronizationException) synchronizationException;
                        // A wrong-device-id error wrapped in the outer synchronization exception
                        // gets a dedicated notice. Other synchronization errors show their own
                        // message.
                        if (ex.InnerException is SynchronizationException innerException && innerException.SynchronizationExceptionType == SynchronizationExceptionType.WrongDeviceId) {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.DeviceGuidError, Strings.Ok);
                        } else {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ex.Message, Strings.Ok);
                        }

                        break;
                    }
                    // Other failures are logged, and the user sees a fixed export-failed message
                    // instead of the exception text.
                    case 2:
                        ExceptionService.LogException(synchronizationException);
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.ExportSaleVoucherFailed, Strings.Ok);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads parameters both from the opening navigation and from pages returning here, such as
        /// the address book. The partner branch expects Document and the "SellingPrices" list to
        /// have arrived earlier. The partner is stored as JSON in the "BusinessPartner" application
        /// property. If the partner's SellingPriceType code matches a passed price, that price is
        /// applied; if it has no type, the default is applied; and if it has a type with no match,
        /// the price stays unchanged.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters) {
            if (parameters.ContainsKey("Document")) {
                var doc = (TDocument) parameters["Document"];
                SetDocument(doc);
            }

            if (parameters.ContainsKey("SellingPriceId")) {
                var sellingPriceId = (Guid) parameters["SellingPriceId"];
                SetSelectedSellingPriceId(sellingPriceId);
            }

            if (parameters.ContainsKey("SellingPrices")) {
                var prices = (IEnumerable<SellingPrice>) parameters["SellingPrices"];
                SetSellingPrices(prices);
            }

            if (parameters.ContainsKey("SelectedBusinessPartner")) {
                var selectedBusinessPartner = (BusinessPartner) parameters["SelectedBusinessPartner"];
                Document.SetBusinessPartner(selectedBusinessPartner);

                await ApplicationProperty.SavePropertyValueAsync("BusinessPartner", JsonConvert.SerializeObject(selectedBusinessPartner));

                if (selectedBusinessPartner.SellingPriceType != null) {
                    var bpsp = sellingPrices.FirstOrDefault(s => s.Code == selectedBusinessPartner.SellingPriceType);
                    if (bpsp != null && SellingPriceId != bpsp.Id) {
                        await SetSellingPriceId(bpsp.Id, true);
                    }
                } else {
                    await SetDefaultSellingPriceId();
                }

                RaisePropertyChanged(nameof(BusinessPartnerIconName));
            }
        }

        /// <summary>
        /// Removes the keyboard subscription and both PropertyChanged handlers, so the cached
        /// Settings object and the document do not keep calling back into this instance.
        /// </summary>
        public override void Destroy() {
            base.Destroy();

            EventSystem.Unsubscribe<KeyboardListenerEvent>(keyboardListenerToken);

            if (Settings != null) {
                Settings.PropertyChanged -= OnSettingsPropertyChanged;
            }

            if (Document != null) {
                Document.PropertyChanged -= OnDocumentPropertyChanged;
            }
        }
    }
}
