/*
 * Drives a cash-box payment page that finishes one document of a generic type, with derived
 * classes supplying payment methods, printing data and the conversion to another document type.
 * FinishDocumentCommand runs the whole chain: ProcessSaveDocument checks the document, fills in
 * creator, centre and operation, and calls FinishDocument. FinishDocument then calls SaveDocument,
 * which inserts or updates depending on IsDocumentInDb. After a successful save the document is
 * logged, printed and sent for synchronization, and the page navigates back asking the cash box to
 * reinitialize. Printer, format and culture choices are restored from SelectedPrinterSettingsCache
 * at initialization, written back only after IsInitialized is set, and deleted when finishing
 * ends. Navigation parameters deliver the document, selling prices and a chosen business partner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Api.RequestParams;
using ralsaLio.Api.Services;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.PaymentTerminals;
using ralsaLio.Providers;
using ralsaLio.Repositories;
using ralsaLio.Repositories.Documents;
using ralsaLio.Resources;
using ralsaLio.Responses;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Services.Print;
using ralsaLio.Services.RecordCountService;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Views;
using ralsaLio.Xml;
using Newtonsoft.Json;
using Velsara.Common.Extensions;
using Velsara.Print.Constants;
using Xamarin.Forms;


namespace ralsaLio.ViewModels.CashBoxPaymentPageViewModels
{
	public abstract partial class CashBoxPaymentPageViewModelBase<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams>
		: EditableViewModelBase, IClearInstance
		where TDocument : DocumentBase<TDocumentItem>, new()
		where TDocumentItem : DocumentItemBase, new()
		where TDocumentRepository : DocumentRepositoryBase<TDocument, TDocumentItem>
		where TDocumentCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<TDocument, TDocumentItem>
	{
		/// <summary>
		/// Set at the end of ExecuteInitializeViewModel. Until then the printer-related setters
		/// change only local state. This keeps the defaults and the restored cache values from
		/// being written back into SelectedPrinterSettingsCache as if the user had chosen them.
		/// </summary>
		protected bool IsInitialized;

		/// <summary>
		/// Token from the keyboard subscription made in the constructor; ClearInstance passes it
		/// back to unsubscribe.
		/// </summary>
		private readonly Prism.Events.SubscriptionToken keyboardListenerToken;

		private TDocumentRepository documentRepository;
		private StockItemRepository stockItemRepository;
		private NumericalSeriesMphRepository numericalSeriesMphRepository;
		private SynchronizationHistoryRepository synchronizationHistoryRepository;
		private DelayedDocumentRepository delayedDocumentRepository;
		private Company company;
		/// <summary>
		/// Created once in the constructor from OnSettingsPropertyChanged and handed to
		/// WeakRefEventAggregator.AddHandler the first time Settings is read.
		/// </summary>
		private readonly Action<object, PropertyChangedEventArgs> settingsPropertyChangedAction;
		private Settings settings;
		private List<PaymentMethod> paymentMethods;
		private List<Operation> operations;
		private int? selectedOperationPhId;

		/// <summary>
		/// Created once in the constructor from OnDocumentPropertyChanged and registered on every
		/// non-null document assigned to Document.
		/// </summary>
		private readonly Action<object, PropertyChangedEventArgs> documentPropertyChangedAction;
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
		/// Three-state cache for SyncDocumentWithMph. Null means not yet computed, or that the last
		/// attempt found no active numerical series, so the next read tries again.
		/// </summary>
		private bool? syncDocumentWithMph;
		/// <summary>
		/// Null until the repository has been asked; see IsDocumentInDb and GetIsDocumentInDb.
		/// </summary>
		private bool? isDocumentInDb;
		private DelegateCommand finishDocumentCommand;
		private DelegateCommand changeToOtherDocumentCommand;
		private DelegateCommand cancelCashBoxPaymentCommand;
		private DelegateCommand selectBusinessPartnerCommand;
		private DelegateCommand documentPrintPreviewCommand;
		private DelegateCommand unselectBusinessPartnerCommand;

		public abstract bool AreSaleVoucherTypeDependentFieldsVisible { get; }

		public abstract bool IsDepositOrWithdrawal { get; }

		public abstract bool AreMultiplePaymentsSupported { get; }

		public abstract bool IsRefundAmountVisible { get; }

		public abstract bool CanAddBusinessPartner { get; }

		public abstract bool IsChangeToOtherDocumentSupported { get; }

		protected abstract string OtherDocumentNavigationName { get; }

		protected abstract string DocumentNameSecondGramaticalCase { get; }

		public abstract string Title { get; }

		public abstract string SaveButtonText { get; }

		protected abstract bool CanSendToMPh { get; }


		// ABSTRACT METHODS

		protected abstract List<PaymentMethod> GetPaymentMethods();

		protected abstract object ConvertDocument();

		protected abstract IPrintable GetPrintable();


		/// <summary>
		/// IsAssignableFrom is called on TDocument, so this is true when TDocument is the sale
		/// voucher document type or one of its base types.
		/// </summary>
		public bool IsSaleVoucher => typeof(TDocument).IsAssignableFrom(typeof(Models.Documents.SaleVoucher.Document));

		public bool IsIssueSlip => typeof(TDocument).IsAssignableFrom(typeof(Models.Documents.IssueSlip.IssueSlip));

		public List<IClearInstance> ChildClearInstances { get; set; }

		public INavigationService NavigationService { get; }

		/// <summary>
		/// This and the following repository properties resolve from the container on first use and
		/// reuse the cached instance afterwards.
		/// </summary>
		protected TDocumentRepository DocumentRepository => documentRepository ?? (documentRepository = ContainerProvider.Resolve<TDocumentRepository>());

		private StockItemRepository StockItemRepository => stockItemRepository ?? (stockItemRepository = ContainerProvider.Resolve<StockItemRepository>());

		private NumericalSeriesMphRepository NumericalSeriesMphRepository => numericalSeriesMphRepository ?? (numericalSeriesMphRepository = ContainerProvider.Resolve<NumericalSeriesMphRepository>());

		private SynchronizationHistoryRepository SynchronizationHistoryRepository =>
			synchronizationHistoryRepository ?? (synchronizationHistoryRepository = ContainerProvider.Resolve<SynchronizationHistoryRepository>());

		private DelayedDocumentRepository DelayedDocumentRepository =>
			delayedDocumentRepository ?? (delayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>());

		public Company Company => company ?? (company = CompanyCacheProvider.ActiveCompany);

		public Settings Settings
		{
			get
			{
				if (settings != null)
				{
					return settings;
				}

				// The early return above means the settings handler is attached only once, to
				// whichever Settings object was current on first read.
				settings = CompanyCacheProvider.Settings;
				settings.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(settings, settingsPropertyChangedAction);
				return settings;
			}
		}

		public List<PaymentMethod> PaymentMethods
		{
			// Filled lazily from the derived class. The setter notifies only the two derived
			// lists, not PaymentMethods itself.
			get => paymentMethods ?? (paymentMethods = GetPaymentMethods());
			set
			{
				paymentMethods = value;
				RaisePropertyChanged(nameof(OfferedPaymentMethods));
				RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
			}
		}

		public List<PaymentMethod> OfferedPaymentMethods => GetOfferedPaymentMethods(true);

		/// <summary>
		/// Counts the offered methods without the one used in the payment being edited; a null list
		/// counts as 0.
		/// </summary>
		protected int CountOfPaymentMethodsAvailableToUseInNewPayment => GetOfferedPaymentMethods(false)?.Count ?? 0;

		public List<Operation> Operations
		{
			// Loaded lazily from OperationRepository on first read.
			get => operations ?? (operations = ContainerProvider.Resolve<OperationRepository>().GetOperations());
			set
			{
				operations = value;
				RaisePropertyChanged(nameof(AreOperationsVisible));
				RaisePropertyChanged(nameof(Operations));
			}
		}

		public int? SelectedOperationPhId
		{
			get => selectedOperationPhId;
			set
			{
				if (selectedOperationPhId == value)
				{
					return;
				}

				selectedOperationPhId = value;
				// Only non-null values are persisted under "OperationId", which
				// SetSelectedOperationId reads for later documents. Clearing the selection leaves
				// both the stored value and Document.Operation unchanged.
				if (selectedOperationPhId.HasValue)
				{
					ApplicationProperty.SavePropertyValue("OperationId", selectedOperationPhId);
					if (Document != null && Settings.IsOperationUsed)
					{
						Document.Operation = selectedOperationPhId;
					}
				}

				RaisePropertyChanged(nameof(SelectedOperationPhId));
			}
		}

		public bool AreOperationsVisible => Operations != null && Operations.Any() && Settings.IsOperationUsed;

		public TDocument Document
		{
			get => document;
			set
			{
				document = value;
				RaisePropertyChanged(nameof(Document));
				RaisePropertyChanged(nameof(BusinessPartnerIconName));
				RaisePropertyChanged(nameof(IsBusinessPartnerSelected));
				if (document != null)
				{
					// Subscribed before DoAfterDocumentSet runs, so property changes made by that
					// hook already reach OnDocumentPropertyChanged.
					document.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(document, documentPropertyChangedAction);
				}
				DoAfterDocumentSet();
				RaisePropertyChanged(nameof(TotalPriceAmount));
				RaisePropertyChanged(nameof(BusinessPartnerIconName));

				// set operation id
				SetSelectedOperationId();
			}
		}

		public string TotalPriceAmount
		{
			get
			{
				decimal amount = Document?.TotalPrice ?? 0;
				// The "N" format uses the current culture with two decimals, e.g. 1234.5 shows as
				// "1,234.50" under en-US; with no document it shows 0 formatted the same way.
				return amount.ToString("N");
			}
		}

		public bool IsAutomaticPrintAllowed
		{
			get => isAutomaticPrintAllowed;
			// No equality guard here, so every assignment raises the notifications and, once
			// initialized, writes to the cache.
			set
			{
				isAutomaticPrintAllowed = value;
				if (IsInitialized)
				{
					SelectedPrinterSettingsCache.SetIsAutomaticPrintAllowed(value);
				}
				RaisePropertyChanged(nameof(IsAutomaticPrintAllowed));
				RaisePropertyChanged(nameof(ShowPrinterPicker));
				RaisePropertyChanged(nameof(IsPrintFormatVisible));
			}
		}

		public CultureInfo SelectedPrintCultureInfo
		{
			// Defaults to the first entry of CultureInfoList, whose Id holds a CultureInfo. It
			// stays null only if that list is empty.
			get => selectedPrintCultureInfo ?? (selectedPrintCultureInfo = (CultureInfo) CultureInfoList?.FirstOrDefault()?.Id);
			set
			{
				if (selectedPrintCultureInfo == value)
				{
					return;
				}

				selectedPrintCultureInfo = value;
				if (IsInitialized && value != null)
				{
					SelectedPrinterSettingsCache.SetCultureName(value.Name);
				}
				RaisePropertyChanged(nameof(SelectedPrintCultureInfo));
			}
		}

		public virtual bool IsPrintReportTypeVisible => false;

		public IEnumerable<ComboListItem> CultureInfoList => cultureInfoList ?? (cultureInfoList = Utils.Lists.CultureInfoList());

		public Printer SelectedPrinter
		{
			// The JSON round trip builds a separate Printer from the company's cached printer, so
			// edits made here do not touch CompanyCacheProvider.Printer. A null assignment later
			// makes this getter build a fresh copy again.
			get => selectedPrinter ?? (selectedPrinter = JsonConvert.DeserializeObject<Printer>(
				                          JsonConvert.SerializeObject(CompanyCacheProvider.Printer)));
			set
			{
				if (selectedPrinter == value)
				{
					return;
				}

				selectedPrinter = value;
				// After initialization, picking a printer also resets the format to that printer's
				// own format. During RestorePrinterSettings this step is skipped, so a cached
				// format restored afterwards is not overwritten.
				if (IsInitialized && value != null)
				{
					SelectedPrintFormat = value.Format;
					SelectedPrinterSettingsCache.SetPrinterId(value.Id);
				}
				RaisePropertyChanged(nameof(SelectedPrinter));
				RaisePropertyChanged(nameof(IsPrintFormatVisible));
			}
		}

		public IEnumerable<Printer> PrinterList
		{
			get => printerList ?? (printerList = new List<Printer>(ContainerProvider.Resolve<PrinterRepository>().GetAllOrderedByAlias()));
			set
			{
				printerList = value;
				RaisePropertyChanged(nameof(PrinterList));
				RaisePropertyChanged(nameof(ShowPrinterPicker));
			}
		}

		/// <summary>
		/// The picker shows only when at least one printer exists and automatic printing is on.
		/// </summary>
		public bool ShowPrinterPicker => PrinterList.Any() && IsAutomaticPrintAllowed;

		public PrinterType PrintProtocol
		{
			get => printProtocol;
			set
			{
				if (printProtocol == value)
				{
					return;
				}

				printProtocol = value;
				RaisePropertyChanged(nameof(PrintProtocol));
			}
		}

		public IEnumerable<ComboListItem> PrintFormats => printFormats ?? (printFormats = Utils.Lists.PrintFormats());

		/// <summary>
		/// The format choice is offered only for a printer on the PDF port, and only under the same
		/// conditions as the picker.
		/// </summary>
		public bool IsPrintFormatVisible => PrinterList.Any() && IsAutomaticPrintAllowed && SelectedPrinter.Port == PrinterPort.PDF;

		public PrintFormat SelectedPrintFormat
		{
			get => selectedPrintFormat;
			set
			{
				if (selectedPrintFormat == value)
				{
					return;
				}

				selectedPrintFormat = value;
				if (IsInitialized)
				{
					SelectedPrinterSettingsCache.SetPrinterFormat(value);
				}
				RaisePropertyChanged(nameof(SelectedPrintFormat));
			}
		}

		public string BusinessPartnerIconName => Document?.BusinessPartnerId != null
			? ImageConstants.BusinessPartnerSelected
			: ImageConstants.BusinessPartnerUnselected;

		public bool IsBusinessPartnerSelected => Document?.BusinessPartnerId != null;

		/// <summary>
		/// Set from navigation or from a business partner's selling price type; SetSellingPriceId
		/// also persists it as "SelectedSellingPriceId".
		/// </summary>
		private Guid SellingPriceId { get; set; }

		public Action DoAfterAddressSet => () =>
		{
			RaisePropertyChanged(nameof(Settings));
		};

		public Action DoAfterSuffixAdded => null;

		public bool SyncDocumentWithMph
		{
			get
			{
				if (syncDocumentWithMph.HasValue)
				{
					return syncDocumentWithMph.Value;
				}

				// The cache is set to false before the checks, so any sync type other than
				// SyncTypeEnum.MPohoda is answered false and cached.
				syncDocumentWithMph = false;

				if (Settings.SyncType != SyncTypeEnum.MPohoda)
				{
					return syncDocumentWithMph.Value;
				}

				// For SyncTypeEnum.MPohoda the answer comes from the active numerical series for
				// the document's date and type. This needs Document to be non-null.
				NumericalSeriesMph activeNumericalSerie = NumericalSeriesMphRepository.GetActiveNumericalSerie(Document.Date.DateTime, Document.DocumentType);
				if (activeNumericalSerie == null)
				{
					// The cache is reset to null before throwing, so a later read retries.
					// InsertDocument and UpdateDocument catch the exception and return its message
					// as ErrorMessage.
					syncDocumentWithMph = null;
					throw new Exception(NumericalSeriesMphRepository.GetNoActiveNumSeriesError(Document.Date));
				}

				syncDocumentWithMph = activeNumericalSerie.IsOnline;

				return syncDocumentWithMph.Value;
			}
		}

		/// <summary>
		/// Hides the base member of the same name. The first read queries the repository, raises
		/// the change notifications and refreshes busy state.
		/// </summary>
		public new bool IsDocumentInDb
		{
			get
			{
				if (!isDocumentInDb.HasValue)
				{
					// The first evaluation may come from a command's CanExecute, which reads
					// IsDocumentInDb.
					isDocumentInDb = GetIsDocumentInDb();
					RaisePropertyChanged();
					RaiseIsFormBusyChanged();
				}

				return isDocumentInDb.GetValueOrDefault();
			}
			set
			{
				if (isDocumentInDb == value)
				{
					return;
				}

				isDocumentInDb = value;
				RaisePropertyChanged();
				RaiseIsFormBusyChanged();
			}
		}

		/// <summary>
		/// Set only after a successful save, printing and synchronization have all run.
		/// </summary>
		protected bool IsDocumentFinished { get; set; }


		protected CashBoxPaymentPageViewModelBase(INavigationService navigationService)
		{
			NavigationService = navigationService;
			documentPropertyChangedAction = OnDocumentPropertyChanged;
			settingsPropertyChangedAction = OnSettingsPropertyChanged;
			keyboardListenerToken = EventSystem.Subscribe<KeyboardListenerEvent, AcceptedHardwareKeyboardCharactersEnum>(OnKeyboardInputChanged);
		}

		protected override Task ExecuteInitializeViewModel()
		{
			DependencyService.Get<IApplicationService>().SetSoftInputModePan();
			// Printer settings are loaded before IsInitialized is set, so restoring them does not
			// write to the cache.
			InitializePrinterSettings();
			IsInitialized = true;
			return Task.CompletedTask;
		}

		protected override Task ExecuteFinalizeViewModel()
		{
			// Returns the soft input mode to resize, reversing the pan mode set during
			// initialization.
			DependencyService.Get<IApplicationService>().SetSoftInputModeResize();
			return base.ExecuteFinalizeViewModel();
		}

		public override Task ExecuteSaveViewModelState() => Task.CompletedTask;

		public DelegateCommand FinishDocumentCommand =>
			finishDocumentCommand ?? (finishDocumentCommand = new DelegateCommand(ExecuteFinishDocumentCommand, CanExecuteFinishDocumentCommand));

		protected virtual async void ExecuteFinishDocumentCommand()
		{
			// Raising IsBusy goes through CustomIsBusySetter, which disables this command and the
			// partner picker until the finally block.
			IsBusy = true;
			try
			{
				SaveDocumentResult<TDocument, TDocumentItem> result = await
					ProcessSaveDocument(false, false,FinishDocument);
				if (!result.Success)
				{
					// A failed pre-save check that shows its own dialog returns without setting
					// ShowError, so no second dialog appears.
					if (result.ShowError)
					{
						await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
							string.Format(Strings.SaveDocumentFailed, DocumentNameSecondGramaticalCase,
								result.ErrorMessage), Strings.Ok);
					}

					return;
				}

				TDocument newDocument = result.SavedDocument;
				// A false result keeps the page open on a document that is already saved. It skips
				// printing, synchronization and navigation, but the created-document event below
				// is still logged.
				bool result1 = await AdditionalDocumentProcessing(newDocument);

				LogInfoAboutFinishedDocument(newDocument);

				if (!result1)
				{
					return;
				}

				// print
				await PrintDocument();

				// ph sync
				await SynchronizeDocumentWithPh();

				IsDocumentFinished = true;
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
					string.Format(Strings.FinishDocumentFailed, DocumentNameSecondGramaticalCase, ex.Message), Strings.Ok);
				return;
			}
			finally
			{
				// Runs on every exit, including the early returns and failures. The printer
				// choices cached for this page are therefore dropped once finishing has been
				// attempted.
				SelectedPrinterSettingsCache.DeleteCachedSettings();
				IsBusy = false;
				BusyMessage = string.Empty;
			}

			// Reached only when the try block ran to its end. The back navigation tells the cash
			// box page to reinitialize.
			NavigationParameters parameters = new NavigationParameters
			{
				{"InitializeCashBox", true}
			};

			await NavigationService.GoBackAsync(parameters);
		}

		protected virtual Task<bool> AdditionalDocumentProcessing(TDocument newDocument)
		{
			return Task.FromResult(true);
		}

		private void LogInfoAboutFinishedDocument(TDocument doc)
		{
			AppCenterEventService.InvokeEvent(GetAppCenterDocumentCreatedEventParams(doc));
		}

		private TDocumentCreatedEventParams GetAppCenterDocumentCreatedEventParams(TDocument doc)
		{
			// Requires TDocumentCreatedEventParams to have a public constructor that takes the
			// document. Otherwise Activator throws at runtime.
			TDocumentCreatedEventParams createdEventParams = (TDocumentCreatedEventParams) Activator.CreateInstance(typeof(TDocumentCreatedEventParams), doc);
			createdEventParams.SetAdditionalParams(doc);
			return createdEventParams;
		}

		protected virtual bool CanExecuteFinishDocumentCommand() => !IsBusy;

		public DelegateCommand ChangeToOtherDocumentCommand => changeToOtherDocumentCommand ?? (changeToOtherDocumentCommand =
			new DelegateCommand(ExecuteChangeToOtherDocument, CanExecuteChangeToOtherDocument).ObservesProperty(()=> IsBusy).ObservesProperty(()=> IsDocumentInDb));

		private bool CanExecuteChangeToOtherDocument() => !IsBusy && !IsDocumentInDb;

		protected async void ExecuteChangeToOtherDocument()
		{
			// Works only when the main page is a RootPage whose detail is a NavigationPage;
			// otherwise nothing happens.
			if (!(Application.Current.MainPage is RootPage rootPage) || !(rootPage.Detail is NavigationPage navigationPage))
			{
				return;
			}

			// The current page's Id is captured before navigating. After the other document page
			// is pushed, this page is removed from the stack, so going back skips it.
			Guid currentPageId = navigationPage.CurrentPage.Id;

			// The derived class builds the converted document that the target page receives under
			// "Document".
			object doc = ConvertDocument();
			NavigationParameters parameters = new NavigationParameters
			{
				{"Document", doc}
			};
			await NavigationService.NavigateAsync(OtherDocumentNavigationName, parameters);
			Page pageToRemove = navigationPage.Navigation.NavigationStack.FirstOrDefault(x => x.Id == currentPageId);
			if (pageToRemove != null)
			{
				navigationPage.Navigation.RemovePage(pageToRemove);
			}
		}

		public DelegateCommand CancelCashBoxPaymentCommand => cancelCashBoxPaymentCommand ?? (cancelCashBoxPaymentCommand =
			new DelegateCommand(ExecuteCancelCashBoxPayment, CanExecuteCancelCashBoxPayment).ObservesProperty(()=> IsBusy).ObservesProperty(()=> IsDocumentInDb));

		private bool CanExecuteCancelCashBoxPayment() => !IsBusy && !IsDocumentInDb;

		protected async void ExecuteCancelCashBoxPayment() => await NavigationService.GoBackAsync();

		public DelegateCommand SelectBusinessPartnerCommand => selectBusinessPartnerCommand ?? (selectBusinessPartnerCommand =
			new DelegateCommand(ExecuteSelectBusinessPartner, CanExecuteSelectBusinessPartner));

		private bool CanExecuteSelectBusinessPartner() => !IsBusy;

		private async void ExecuteSelectBusinessPartner() => await NavigationService.NavigateAsync("AddressBookTransferPage");

		public DelegateCommand DocumentPrintPreviewCommand => documentPrintPreviewCommand ?? (documentPrintPreviewCommand =
			new DelegateCommand(ExecuteDocumentPrintPreview, CanExecuteDocumentPrintPreview));

		private bool CanExecuteDocumentPrintPreview() => !IsBusy;

		private async void ExecuteDocumentPrintPreview()
		{
			IPrintable printable = GetPrintable();

			// A4 on PDF or system printers is previewed as a PDF export; every other combination is
			// shown as receipt text on the preview page.
			if (SelectedPrinter.Port.In(PrinterPort.PDF, PrinterPort.OS) && SelectedPrintFormat == PrintFormat.A4)
			{
				try
				{
					PdfPrinter printer = new PdfPrinter
						{
							Port = SelectedPrinter.Port,
							Format = SelectedPrintFormat
						};
					// The export runs under the control id "PrintPreviewButton". Failures are
					// logged and shown as a notification instead of propagating out of this async
					// void method.
					await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => DependencyService.Get<IExportService>().ExportAsPdf(printable, true, false, printer), "PrintPreviewButton");
				}
				catch (Exception ex)
				{
					ExceptionService.LogException(ex);
					DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
				}
			}
			else
			{
				// Every other printer port or format is rendered as receipt text for the selected
				// printer and shown on PrintPreviewPage.
				string textToPreview = RalsaLioPrintHelper.GetParagonForPreview(printable, SelectedPrinter);
				NavigationParameters parameters = new NavigationParameters
				{
					{"PrintPreview", textToPreview}
				};
				await NavigationService.NavigateAsync("PrintPreviewPage", parameters);
			}
		}

		public DelegateCommand UnselectBusinessPartnerCommand => unselectBusinessPartnerCommand ?? (unselectBusinessPartnerCommand =
			new DelegateCommand(ExecuteUnselectBusinessPartner, CanExecuteUnselectBusinessPartner).ObservesProperty(()=> IsBusy));

		private bool CanExecuteUnselectBusinessPartner() => !IsBusy;

		/// <summary>
		/// Hook for derived classes, called from the Document setter after the change handler is
		/// attached and before operation selection.
		/// </summary>
		protected virtual void DoAfterDocumentSet()
		{
		}

		protected virtual void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Only these two document properties affect values exposed here; other changes are
				// ignored.
				case nameof(DocumentBase<TDocumentItem>.BusinessPartnerId):
					RaisePropertyChanged(nameof(BusinessPartnerIconName));
					RaisePropertyChanged(nameof(IsBusinessPartnerSelected));
					return;
				case nameof(DocumentBase<TDocumentItem>.TotalPrice):
					RaisePropertyChanged(nameof(TotalPriceAmount));
					return;
			}
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnPropertyChanged(args);
			switch (args.PropertyName)
			{
				case nameof(IsDocumentInDb):
					// Bindings re-read IsChangeToOtherDocumentSupported whenever the stored state
					// of the document changes.
					RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
					return;
			}
		}

		protected virtual void OnSettingsPropertyChanged(object o, PropertyChangedEventArgs e)
		{
		}

		private void InitializePrinterSettings()
		{
			// Defaults come first, from settings and the company printer copy. Cached choices from
			// an earlier visit then override them.
			IsAutomaticPrintAllowed = Settings.IsAutomaticPrintAllowed;
			PrintProtocol = SelectedPrinter.Type;
			SelectedPrintFormat = SelectedPrinter.Format;
			RestorePrinterSettings();
		}

		private void RestorePrinterSettings()
		{
			// With no cached settings the defaults above remain.
			SelectedPrinterSettings previouslySelectedSettings = SelectedPrinterSettingsCache.GetCachedSettings();
			if (previouslySelectedSettings == null)
			{
				return;
			}

			// set the same selected printer
			if (!previouslySelectedSettings.SelectedPrinterId.IsEmpty())
			{
				// If the cached printer id is no longer in PrinterList, SelectedPrinter becomes
				// null and its getter falls back to a new copy of the company printer.
				SelectedPrinter = PrinterList.FirstOrDefault(x => x.Id == previouslySelectedSettings.SelectedPrinterId);
			}

			if (previouslySelectedSettings.IsAutomaticPrintAllowed.HasValue)
			{
				IsAutomaticPrintAllowed = previouslySelectedSettings.IsAutomaticPrintAllowed.Value;
			}

			if (previouslySelectedSettings.SelectedPrintFormat.HasValue)
			{
				SelectedPrintFormat = previouslySelectedSettings.SelectedPrintFormat.Value;
			}

			if (!previouslySelectedSettings.SelectedCultureInfoName.IsNullOrWhiteSpace())
			{
				// A culture name not found in the list yields null, and the getter then falls back
				// to the first culture.
				SelectedPrintCultureInfo =
					(CultureInfo) CultureInfoList.FirstOrDefault(x =>
						((CultureInfo) x.Id).Name == previouslySelectedSettings.SelectedCultureInfoName)?.Id;
			}
		}

		protected override void CustomIsBusySetter(bool value)
		{
			base.CustomIsBusySetter(value);
			// These two commands do not observe IsBusy, so they are refreshed here by hand.
			SelectBusinessPartnerCommand.RaiseCanExecuteChanged();
			FinishDocumentCommand.RaiseCanExecuteChanged();
		}

		protected virtual void OnKeyboardInputChanged(AcceptedHardwareKeyboardCharactersEnum input)
		{
			// The event is shared by every subscriber, so input is handled only while this view
			// model's page is visible.
			if (!ViewModelHelpers.IsViewModelVisible(this))
			{
				return;
			}

			switch (input)
			{
				case AcceptedHardwareKeyboardCharactersEnum.Escape:
				case AcceptedHardwareKeyboardCharactersEnum.Back:
					// we have to check also if the command is allowed to execute, since the buttons for the command has to be visible
					if (CanExecuteCancelCashBoxPayment())
					{
						ExecuteCancelCashBoxPayment();
					}
					return;
				case AcceptedHardwareKeyboardCharactersEnum.Enter:
					// Enter follows the same guard as the finish button, so it cannot start a
					// second finish while one is busy.
					if (CanExecuteFinishDocumentCommand())
					{
						ExecuteFinishDocumentCommand();
					}
					break;
			}
		}

		protected virtual void SetDocument(TDocument doc)
		{
			// A null document from navigation keeps the current one.
			if (doc == null)
			{
				return;
			}

			Document = doc;
		}

		private void SetSelectedSellingPriceId(Guid id) => SellingPriceId = id;

		private void SetSellingPrices(IEnumerable<SellingPrice> prices) => sellingPrices = prices;

		private void SetCreatedByToDocument()
		{
			// The creator is set only for SyncTypeEnum.MPohoda with a logged-in user; otherwise
			// the document's value is left as is.
			if (Settings.SyncType == SyncTypeEnum.MPohoda && MphUserProvider.CurrentUser != null)
			{
				Document.CreatedBy = MphUserProvider.CurrentUser.Guid;
			}
		}

		private void SetCentreToDocument()
		{
			if (Settings.IsCenterUsed)
			{
				Document.Centre = Company.Centre;
			}
		}

		private void SetOperationToDocument()
		{
			if (Settings.IsOperationUsed)
			{
				int? operation = SelectedOperationPhId;
				// A selected PhId of -1 is stored on the document as null.
				if (operation == -1)
				{
					operation = null;
				}

				Document.Operation = operation;
			}
		}

		/// <summary>
		/// Each later rule overrides the earlier ones, so precedence is document operation, then
		/// the saved "OperationId", then the company operation, then -1. For example, with PhIds
		/// {-1, 5, 7}, company operation 5, saved id 7 and no document operation, the result is 7.
		/// Only ids present in Operations count, and a null Operations list selects null.
		/// </summary>
		private void SetSelectedOperationId()
		{
			int? operationId = null;
			if (Operations != null)
			{
				// If operations contains operation which PhId is equal to -1 (EET operation), then set that operation
				if (Operations.Any(i => i.PhId == -1))
				{
					operationId = -1;
				}

				// If operation is set in company settings, then set company settings operation
				if (Company.Operation.HasValue && Operations.Any(i => i.PhId == Company.Operation))
				{
					operationId = Company.Operation.Value;
				}

				// If appProperty Operation is set, then set appProperty Operation
				int? operationIdAppProperty = ApplicationProperty.GetPropertyValue<int>("OperationId");
				if (operationIdAppProperty.HasValue && Operations.Any(i=> i.PhId == operationIdAppProperty.Value))
				{
					operationId = operationIdAppProperty;
				}

				// If document contains operation Id, then set document operation
				if (Document?.Operation != null && Operations.Any(i => i.PhId == Document.Operation.Value))
				{
					operationId = Document.Operation.Value;
				}
			}

			SelectedOperationPhId = operationId;
		}

		private void SetDefaultSellingPriceId()
		{
			SellingPrice defaultSellingPrice = ContainerProvider.Resolve<SellingPriceService>().GetDefaultOrBasicSellingPrice();
			// The id is changed only when it differs, which avoids a repeated event and
			// notification.
			if (defaultSellingPrice != null && SellingPriceId != defaultSellingPrice.Id)
			{
				SetSellingPriceId(defaultSellingPrice.Id, false);
			}
		}

		private void SetSellingPriceId(Guid sellingPriceId, bool isBusinessPartnerSellingPriceId)
		{
			SellingPriceId = sellingPriceId;
			// Persists the choice, publishes SetSellingPriceEvent telling subscribers whether it
			// came from the business partner, and notifies the user.
			ApplicationProperty.SavePropertyValue("SelectedSellingPriceId", SellingPriceId);
			EventSystem.Publish<SetSellingPriceEvent, bool>(isBusinessPartnerSellingPriceId);
			DependencyService.Get<IDialogService>().ShowNotification(Strings.SellingPriceWasChanged);
		}

		protected virtual List<PaymentMethod> GetOfferedPaymentMethods(bool includePaymentMethodUsedInEditedPayment)
		{
			List<PaymentMethod> availablePaymentMethods = new List<PaymentMethod>();
			_ = PaymentMethods;
			return availablePaymentMethods;
		}

		private async Task<bool> CheckFutureStockItemQuantityState()
		{
			return await Task.Run(() =>
			{
				// Sums quantities per item template, e.g. two lines of one template with 2 and 3
				// give 5. Lines without a template, or whose ItemTemplateType is 2, 3, 4 or 6, are
				// left out.
				Dictionary<Guid, decimal> newDocumentStockItemsQuantities = Document.Items
					.Where(i =>
						i.ItemTemplateId != null &&
						i.ItemTemplateType.NotIn<int?>(2, 4, 6, 3))
					.GroupBy(
						i => i.ItemTemplateId.Value)
					.ToDictionary(
						i => i.Key,
						i => i.Sum(j => j.Quantity));
				Dictionary<Guid, decimal> delayedDocumentItemsQuantities = DelayedDocumentRepository.GetAllDelayedDocumentItemsQuantities();

				foreach (KeyValuePair<Guid, decimal> documentItem in newDocumentStockItemsQuantities)
				{
					StockItem stockItem = StockItemRepository.Get(documentItem.Key);
					if (stockItem == null)
					{
						// Templates without a stock item are not checked.
						continue;
					}

					// When neither serviced nor reserved quantity is positive and negative stock
					// is allowed, the item is not checked.
					if (stockItem.ServicedQuantity <= decimal.Zero && stockItem.PhReservedQuantity <= decimal.Zero &&
					    Settings.AllowNegativeStockQuantity)
					{
						continue;
					}

					delayedDocumentItemsQuantities.TryGetValue(documentItem.Key, out decimal delayedDocumentItemQuantity);

					// Quantities held by delayed documents are passed in, 0 when the template has
					// none. The first negative result rejects the whole document.
					var availableQty = StockItemsQuantityHelper.GetAvailableQuantity(stockItem, delayedDocumentItemQuantity,
						documentItem.Value);
					if (availableQty < 0)
					{
						return false;
					}
				}

				return true;
			});
		}

		/// <summary>
		/// Runs the pre-save checks, fills document fields and then calls the given save function.
		/// A rejected check returns a new empty result without saving, and any exception is logged
		/// and returned as ErrorMessage.
		/// </summary>
		protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> ProcessSaveDocument(bool ignoreRefundAmount,
			bool skipPaymentTerminalProcessing, Func<Task<SaveDocumentResult<TDocument, TDocumentItem>>> saveDocumentFunc)
		{
			SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();
			try
			{
				bool checkDocumentBeforeSave =
					await CheckDocumentBeforeSave(ignoreRefundAmount, skipPaymentTerminalProcessing);
				if (!checkDocumentBeforeSave)
				{
					return result;
				}

				PrepareDocumentBeforeSave();

				result = await saveDocumentFunc();
			}
			catch (Exception e)
			{
				ExceptionService.LogException(e);
				result.ErrorMessage = e.Message;
			}

			return result;
		}

		private async Task<SaveDocumentResult<TDocument, TDocumentItem>> FinishDocument()
		{
			SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();
			try
			{
				// A false result from the derived hook skips saving and returns an empty result.
				bool beforeDocumentProcessing = await ProcessAdditionalOperationsBeforeDocumentSave();
				if (beforeDocumentProcessing)
				{
					result = await SaveDocument();
					// Runs whenever SaveDocument returns, because SaveDocument catches its own
					// exceptions.
					await DocumentAppPropertiesContainer.ClearDocumentAppPropertiesAsync();
				}
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				result.ErrorMessage = ex.Message;
			}

			return result;
		}

		protected virtual Task<bool> ProcessAdditionalOperationsBeforeDocumentSave() => Task.FromResult(true);

		/// <summary>
		/// The two flags are not used here and are meant for overrides. The stock check runs only
		/// for documents not yet stored.
		/// </summary>
		protected virtual async Task<bool> CheckDocumentBeforeSave(bool ignoreRefundAmount,
			bool skipPaymentTerminalProcessing)
		{
			if (Document == null)
			{
				return false;
			}

			if (!IsDocumentInDb && !await CheckFutureStockItemQuantityState())
			{
				await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.CreateDocumentNotAllowed, Strings.Ok);
				return false;
			}

			return true;
		}

		private void PrepareDocumentBeforeSave()
		{
			// Runs after the checks and before saving so the stored document carries creator,
			// centre and operation.
			SetCreatedByToDocument();
			SetCentreToDocument();
			SetOperationToDocument();
		}

		protected async Task<SaveDocumentResult<TDocument, TDocumentItem>> SaveDocument()
		{
			SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();
			BusyMessage = Strings.DocumentSaving;
			try
			{
				// Decides between insert and update from the cached IsDocumentInDb, which
				// InsertDocument refreshes afterwards.
				if (IsDocumentInDb)
				{
					result = await UpdateDocument();
				}
				else
				{
					result = await InsertDocument();
				}
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				result.ErrorMessage = ex.Message;
			}
			finally
			{
				BusyMessage = string.Empty;
			}

			return result;
		}

		protected virtual async Task<SaveDocumentResult<TDocument, TDocumentItem>> InsertDocument()
		{
			InsertDocumentResult<TDocument, TDocumentItem> result = new InsertDocumentResult<TDocument, TDocumentItem>();
			try
			{
				if (Settings.SyncType == SyncTypeEnum.MPohoda)
				{
					// Under SyncTypeEnum.MPohoda the insert runs inside the record-count service's
					// scope. SyncDocumentWithMph then picks an online insert through the sync
					// manager or a local insert numbered by NumericalSeriesMph.
					await ContainerProvider.Resolve<IAgendaRecordCountService<TDocument>>().ExecuteWithRecordCountProcessingEnabled(async () =>
					{
						if (SyncDocumentWithMph)
						{
							IDocumentMphSyncManager<TDocument, TDocumentItem> syncManager =
								ContainerProvider.Resolve<IDocumentMphSyncManager<TDocument, TDocumentItem>>();
							syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());
							result = await syncManager.InsertDocumentMphOnlineAsync(Document);
						}
						else
						{
							result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>()
								.InsertDocumentAsync<NumericalSeriesMph>(Document);
						}
					});
				}
				else
				{
					// Other sync types insert locally numbered by NumericalSeries.
					result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>()
						.InsertDocumentAsync<NumericalSeries>(Document);
				}

				// New stock quantities, when returned, are pushed to the CashBoxPageViewModel
				// instance so its displayed quantities match the database.
				UpdateStockItemQuantitiesOnCashBoxPage(result.NewStockItemQuantities);
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				result.ErrorMessage = ex.Message;
			}
			finally
			{
				// Re-read from the repository even after a failure, so a stored document makes
				// later saves use UpdateDocument and disables conversion and cancelling.
				IsDocumentInDb = GetIsDocumentInDb();
			}

			return result;
		}

		private async Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocument()
		{
			SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();
			try
			{
				// Because of &&, SyncDocumentWithMph and its series lookup are evaluated only
				// under SyncTypeEnum.MPohoda.
				if (Settings.SyncType == SyncTypeEnum.MPohoda && SyncDocumentWithMph)
				{
					IDocumentMphSyncManager<TDocument, TDocumentItem> syncManager =
						ContainerProvider.Resolve<IDocumentMphSyncManager<TDocument, TDocumentItem>>();
					syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());
					result = await syncManager.UpdateDocumentMphOnlineAsync(Document);
				}
				else
				{
					result = await ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>().UpdateDocumentAsync(Document);
				}
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				result.ErrorMessage = ex.Message;
			}

			return result;
		}

		private bool GetIsDocumentInDb()
		{
			if (Document == null)
			{
				return false;
			}

			// Existence is checked by document Id.
			return DocumentRepository.Exists(Document.Id);
		}

		private void UpdateStockItemQuantitiesOnCashBoxPage(
			Dictionary<Guid, decimal> newStockItemQuantities)
		{
			if (newStockItemQuantities == null)
			{
				return;
			}

			// Nothing happens if no CashBoxPageViewModel instance is found.
			ViewModelHelpers.GetViewModelInstance<CashBoxPageViewModel>()
				?.ActualizeDbQuantities(newStockItemQuantities);
		}

		private async Task PrintDocument()
		{
			// Printing is skipped when automatic printing is off, including when that choice was
			// restored from the cache.
			if (!IsAutomaticPrintAllowed)
			{
				return;
			}

			BusyMessage = Strings.DocumentPrinting;

			try
			{
				Printer printerSettings = GetSettingsForPrint();
				await RalsaLioPrintHelper.Print(GetPrintable(), printerSettings);
			}
			catch (Exception ex)
			{
				// Print errors are logged and shown as a notification only, so finishing continues
				// to synchronization.
				ExceptionService.LogException(ex);
				DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
			}
			finally
			{
				BusyMessage = string.Empty;
			}
		}

		private Printer GetSettingsForPrint()
		{
			// Prints with a copy so the chosen format does not alter SelectedPrinter.
			var printerCopy = JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(SelectedPrinter));
			printerCopy.Format = SelectedPrintFormat;
			return printerCopy;
		}

		private async Task SynchronizeDocumentWithPh()
		{
			// Sends only when settings ask for immediate sending and the derived class allows it.
			if (!Settings.IsDocumentSendImmediately || !CanSendToMPh)
			{
				return;
			}

			try
			{
				// Export progress text is shown through BusyMessage.
				Progress<string> progressMessage = new Progress<string>(progress => BusyMessage = progress);

				SynchronizationInfo synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
				// The number is taken for SyncTypeEnum.MServer and the device id is not
				// overwritten.
				synchronizationInfo.NextSynchronizationNumber =
					SynchronizationHistoryRepository.GetNextNumber(SyncTypeEnum.MServer);
				synchronizationInfo.OverWriteDeviceId = false;

				IExportManagerBase<TDocument> documentExportManager = ContainerProvider.Resolve<IExportManagerBase<TDocument>>();
				documentExportManager.DisableFutureOlderPohodaException = true;
				bool? oldPohodaVersionWarningShowed =
						ApplicationProperty.GetPropertyValue<bool>("OldPohodaVersionWarningShowed");
				// Once the stored "OldPohodaVersionWarningShowed" flag is true, that exception is
				// also disabled on the export manager.
				if (oldPohodaVersionWarningShowed == true)
				{
					documentExportManager.IsOlderPohodaExceptionDisabled = true;
				}

				if (CompanyCacheProvider.Settings.CreateCustomerSecured)
				{
					if (Document.BusinessPartnerId != null)
					{
						BusinessPartner businessPartner = ContainerProvider.Resolve<BusinessPartnerRepository>().Get(Document.BusinessPartnerId.Value);
						// A business partner with PhId -1 is exported through
						// AddressBookExportManager before the document, within the same
						// synchronization info.
						if (businessPartner.PhId == -1)
						{
							AddressBookExportManager addressBookExportManager = new AddressBookExportManager();
							await addressBookExportManager.ProcessServerExportAsync(
								synchronizationInfo, new List<BusinessPartner>
								{
									businessPartner
								}, progressMessage);
						}
					}
				}

				ServerResponseHelper response = await documentExportManager.ProcessServerExportAsync(synchronizationInfo,
					new List<TDocument>
					{
						Document
					}, progressMessage);
				// Only the first server message is shown as a warning.
				string message = response.Messages.FirstOrDefault();

				if (message != null)
				{
					await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, message, Strings.Ok);
				}
			}
			catch (SynchronizationException ex)
			{
				// Synchronization errors are shown but not logged. A wrapped WrongDeviceId error
				// gets its own message, and any other shows the exception text.
				SynchronizationException innerEx = ex.InnerException as SynchronizationException;

				//Not allowed deviceId is unchanged
				if (innerEx != null && innerEx.SynchronizationExceptionType ==
				    SynchronizationExceptionType.WrongDeviceId)
				{
					await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
						Strings.DeviceGuidError, Strings.Ok);
				}
				else
				{
					await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ex.Message,
						Strings.Ok);
				}
			}
			catch (Exception ex)
			{
				// Other failures are logged and shown with a fixed message; the document stays
				// saved.
				ExceptionService.LogException(ex);
				await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
					Strings.ExportSaleVoucherFailed, Strings.Ok);
			}
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// Keys are handled in this order, so a document sent in the same navigation is set
			// before the business partner is applied to it.
			if (parameters.ContainsKey("Document"))
			{
				TDocument saleVoucher = (TDocument)parameters["Document"];
				SetDocument(saleVoucher);
			}

			if (parameters.ContainsKey("SellingPriceId"))
			{
				Guid sellingPriceId = (Guid)parameters["SellingPriceId"];
				SetSelectedSellingPriceId(sellingPriceId);
			}

			if (parameters.ContainsKey("SellingPrices"))
			{
				IEnumerable<SellingPrice> prices = (IEnumerable<SellingPrice>)parameters["SellingPrices"];
				SetSellingPrices(prices);
			}

			if (parameters.ContainsKey("SelectedBusinessPartner"))
			{
				BusinessPartner selectedBusinessPartner = (BusinessPartner) parameters["SelectedBusinessPartner"];
				// Needs Document to be set already, and the partner is persisted as JSON under
				// "BusinessPartner".
				Document.SetBusinessPartner(selectedBusinessPartner);
				ApplicationProperty.SavePropertyValue("BusinessPartner", JsonConvert.SerializeObject(selectedBusinessPartner));

				if (selectedBusinessPartner.SellingPriceType != null)
				{
					// Looks up the partner's selling price type by Code in sellingPrices, which
					// must have arrived through "SellingPrices" in this or an earlier navigation.
					SellingPrice selectedBusinessPartnerSellingPrice = sellingPrices.FirstOrDefault(s => s.Code == selectedBusinessPartner.SellingPriceType);
					if (selectedBusinessPartnerSellingPrice != null && SellingPriceId != selectedBusinessPartnerSellingPrice.Id)
					{
						SetSellingPriceId(selectedBusinessPartnerSellingPrice.Id, true);
					}
				}
				else // Když obchodní partner nemá nastaven typ prodejní ceny, nastavíme zde výchozí nebo základní
				{
					// Falls back to the default or basic selling price from SellingPriceService.
					SetDefaultSellingPriceId();
				}

				RaisePropertyChanged(nameof(BusinessPartnerIconName));
			}
		}

		/// <summary>
		/// Stops keyboard events from reaching this instance once it is cleared.
		/// </summary>
		public void ClearInstance() => EventSystem.Unsubscribe<KeyboardListenerEvent>(keyboardListenerToken);
	}
}
