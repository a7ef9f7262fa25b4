/*
 * Drives a cash-box payment page on which one document is paid through several payment rows, each
 * of which may be charged on a card terminal. The page edits an ObservableCollection of grid rows,
 * and OnDocumentPaymentsCollectionChanged mirrors every add, remove, replace and reset into
 * Document.Payments as JSON copies. EditedPayment is a separate copy of one row. In single-payment
 * mode its property changes are copied straight to the matching document payment; otherwise they
 * reach the grid only through SavePayment. Committing a row can start terminal processing, which
 * saves the document both before and after the terminal call so the stored status follows the
 * charge.
 */
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.Constants;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.PaymentTerminals;
using ralsaLio.Repositories.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.Results;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.CashBoxPaymentPageViewModels
{
    public abstract class MultiplePaymentsCashBoxPageViewModel<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams> : CashBoxPaymentPageViewModelBase<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams>, IMultiplePaymentsCashBoxPageViewModel
        where TDocument : DocumentWithMultiplePaymentsBase<TDocumentItem>, IEetDocument, new()
        where TDocumentItem : SaleVoucher.DocumentItem, new()
        where TDocumentRepository : DocumentRepositoryBase<TDocument, TDocumentItem>
        where TDocumentCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<TDocument, TDocumentItem>
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and handed to WeakRefEventAggregator each time a
        /// payments collection is subscribed.
        /// </summary>
        private readonly Action<object, NotifyCollectionChangedEventArgs> documentPaymentsCollectionChangedAction;

        private ObservableCollection<GridDocumentPayment> documentPayments;
        /// <summary>
        /// True when the grid has fewer than two rows; in that mode the page shows one payment and
        /// edits it live through EditedPayment.
        /// </summary>
        private bool singleDocumentPaymentMode = false;

        /// <summary>
        /// The same delegate instance goes to both AddHandler and RemoveHandler, so detaching an
        /// old edited payment matches the handler it was attached with.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> editedPaymentPropertyChangedAction;
        /// <summary>
        /// Normally a JSON deep copy of a grid row, so edits do not touch the grid until they are
        /// saved; the Delete key path assigns a row itself.
        /// </summary>
        private GridDocumentPayment editedPayment;

        private DelegateCommand<GridDocumentPayment> selectPaymentCommand;
        private DelegateCommand<GridDocumentPayment> savePaymentCommand;
        private DelegateCommand<GridDocumentPayment> deletePaymentCommand;
        private DelegateCommand addNewPaymentCommand;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called after every grid collection change, after the document is set, and when the
        /// edited payment's amount or method changes in single mode.
        /// </summary>
        protected abstract void SetEetStatus();

        /// <summary>
        /// When this returns false and ignoreRefundAmount is not set, CheckDocumentBeforeSave shows
        /// the paid-amount warning and blocks the save.
        /// </summary>
        protected abstract bool GetRefundAmountSaveConditionIfSupported();

        #endregion

        #region Properties

        /// <summary>
        /// Its change notification comes from OnPropertyChanged, which re-raises it whenever
        /// CountOfPaymentMethodsAvailableToUseInNewPayment changes.
        /// </summary>
        public bool IsAddNewPaymentVisible => CountOfPaymentMethodsAvailableToUseInNewPayment > 0;

        public override bool AreMultiplePaymentsSupported => true;

        protected bool IsEetStatusChangeDisabled { get; set; }
        /// <summary>
        /// True only for two or more rows; a null collection gives false.
        /// </summary>
        public bool ExistsMorePayments => DocumentPayments != null && DocumentPayments.Count > 1;

        public ObservableCollection<GridDocumentPayment> DocumentPayments
        {
            get => documentPayments;
            set
            {
                documentPayments = value;

                RaisePropertyChanged(nameof(DocumentPayments));
                RaisePropertyChanged(nameof(ExistsMorePayments));
                RaisePropertyChanged(nameof(OfferedPaymentMethods));
                RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));

                // Rows already in the collection when it is assigned raise no CollectionChanged,
                // so they are not added to Document.Payments again; only later changes are
                // mirrored.
                if (documentPayments != null)
                {
                    documentPayments.CollectionChanged += WeakRefEventAggregator.AddHandler<NotifyCollectionChangedEventHandler>(documentPayments, documentPaymentsCollectionChangedAction);
                }

                // The order matters. Rows must exist before their terminal status is computed, and
                // single mode is decided after that so the first row copied into EditedPayment
                // carries its status; the amount adjustment then works on that EditedPayment. If
                // the value is null while a document is set, InitGridDocumentPayments assigns an
                // empty collection, which re-enters this setter and runs these steps on it.
                InitGridDocumentPayments();
                SetDocumentPaymentsPaymentTerminalStatus();
                InitSingleDocumentPaymentMode();
                AdjustAcceptedAmountToNewDocumentTotalPrice();

            }
        }
        public bool SingleDocumentPaymentMode
        {
            get => singleDocumentPaymentMode;
            set
            {
                // Notification, and the ShowAsSingle and EditedPayment work in OnPropertyChanged,
                // happen only on a real change, so setting true when it is already true does not
                // refresh EditedPayment.
                if (singleDocumentPaymentMode != value)
                {
                    singleDocumentPaymentMode = value;
                    RaisePropertyChanged(nameof(SingleDocumentPaymentMode));
                }
            }
        }
        private bool GridDocumentPaymentsInitializationInProgress { get; set; }

        public GridDocumentPayment EditedPayment
        {
            get => editedPayment;
            set
            {
                // The old copy is always detached, but the new one is attached only in single
                // mode; in multi mode its edits stay local until SavePayment commits them.
                if (editedPayment != null)
                {
                    editedPayment.PropertyChanged -= WeakRefEventAggregator.RemoveHandler<PropertyChangedEventHandler>(editedPayment, editedPaymentPropertyChangedAction);
                }

                editedPayment = value;

                RaisePropertyChanged(nameof(EditedPayment));

                if (editedPayment != null)
                {
                    RaisePropertyChanged(nameof(OfferedPaymentMethods));

                    // The amounts come from the first document payment rather than the grid row,
                    // and they are set before the handler is attached, so these two assignments do
                    // not re-enter OnEditedPaymentPropertyChanged.
                    if (SingleDocumentPaymentMode)
                    {
                        editedPayment.AcceptedAmountInCzk = Document.Payments[0].AcceptedAmountInCzk;
                        editedPayment.AcceptedAmount = Document.Payments[0].AcceptedAmount;

                        editedPayment.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(editedPayment, editedPaymentPropertyChangedAction);
                    }
                }
            }
        }
        #endregion

        protected MultiplePaymentsCashBoxPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Storing the handlers as delegates lets the weak-event calls receive the same
            // instance every time.
            documentPaymentsCollectionChangedAction = OnDocumentPaymentsCollectionChanged;
            editedPaymentPropertyChangedAction = OnEditedPaymentPropertyChanged;
        }

        #region DelegateCommands

        /// <summary>
        /// ObservesProperty re-queries CanExecute whenever IsBusy changes, so the command is
        /// disabled while another operation runs.
        /// </summary>
        public DelegateCommand<GridDocumentPayment> SelectPaymentCommand => selectPaymentCommand ?? (selectPaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteSelectPaymentCommand, CanExecuteSelectPaymentCommand)
                                                .ObservesProperty(() => IsBusy));

        private void ExecuteSelectPaymentCommand(GridDocumentPayment payment)
        {
            IsBusy = true;

            try
            {
                // Only one row may be marked as edited at a time.
                foreach (var i in DocumentPayments.Except(new GridDocumentPayment[] { payment }))
                {
                    i.IsEdited = false;
                }

                // Tapping the marked row again unmarks it, and EditedPayment is then left as it
                // was.
                payment.IsEdited = !payment.IsEdited;

                if (payment.IsEdited)
                {
                    // A JSON round trip detaches the editor copy from the grid row, and the copy's
                    // own IsEdited is cleared because only grid rows carry the selection mark.
                    EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(payment));
                    EditedPayment.IsEdited = false;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSelectPaymentCommand(GridDocumentPayment payment) => !IsBusy;

        public DelegateCommand<GridDocumentPayment> SavePaymentCommand => savePaymentCommand ?? (savePaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteSavePaymentCommand, CanExecuteSavePaymentCommand)
                                           .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Commits the editor copy into the grid, which may charge it on the terminal, and then
        /// closes the editor; IsBusy is reset even if saving throws.
        /// </summary>
        private async void ExecuteSavePaymentCommand(GridDocumentPayment payment)
        {
            IsBusy = true;

            try
            {
                await SavePayment(payment);

                EditedPayment = null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSavePaymentCommand(GridDocumentPayment payment) => !IsBusy;

        public DelegateCommand<GridDocumentPayment> DeletePaymentCommand => deletePaymentCommand ?? (deletePaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteDeletePaymentCommand, CanExecuteDeletePaymentCommand)
                                             .ObservesProperty(() => IsBusy));


        private void ExecuteDeletePaymentCommand(GridDocumentPayment payment)
        {
            IsBusy = true;

            try
            {
                DocumentPayments.ForEach(i => i.IsEdited = false);
                // Removal raises CollectionChanged, which deletes the payment with the same Id
                // from Document.Payments.
                DocumentPayments.RemoveWhere(i => i.Id == payment.Id);
                EditedPayment = null;

                // With one row left the page returns to single mode, and OnPropertyChanged then
                // loads that row into EditedPayment.
                if (DocumentPayments.Count == 1)
                {
                    SingleDocumentPaymentMode = true;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The last remaining row can never be deleted.
        /// </summary>
        private bool CanExecuteDeletePaymentCommand(GridDocumentPayment payment) => !IsBusy && DocumentPayments.Count > 1;

        public DelegateCommand AddNewPaymentCommand => addNewPaymentCommand ?? (addNewPaymentCommand = new DelegateCommand(ExecuteAddNewPaymentCommand, CanExecuteAddNewPaymentCommand)
                                             .ObservesProperty(() => IsBusy));

        private async void ExecuteAddNewPaymentCommand()
        {
            IsBusy = true;

            try
            {
                // Payments still waiting for terminal confirmation are settled first; if the user
                // declines or any stays uncharged, no row is added.
                if (!await ResolveWaitingTerminalPayments())
                    return;

                // Leaving single mode first makes OnEditedPaymentPropertyChanged ignore further
                // changes to the current copy, and OnPropertyChanged clears ShowAsSingle on the
                // rows.
                SingleDocumentPaymentMode = false;
                if (EditedPayment != null)
                {
                    // A pending edit is committed, and possibly charged, before the new row is
                    // built, so the remaining amount is computed from saved rows.
                    await SavePayment(EditedPayment);
                }

                foreach (var i in DocumentPayments)
                {
                    i.IsEdited = false;
                    i.ShowAsSingle = false;
                }
                EditedPayment = null;

                // The new row gets the default or first offered method and the amount that is
                // still unpaid.
                var newGridPaymentDocument = CreateGridDocumentPayment(Document, DocumentPayments, OfferedPaymentMethods);
                //Need to provide copy not direct instance which was added to the list. It causes issues when just Id is changed during payment processing.
                EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(newGridPaymentDocument));
                // Adding to the grid also appends a JSON copy to Document.Payments through
                // OnDocumentPaymentsCollectionChanged.
                DocumentPayments.Add(newGridPaymentDocument);
                newGridPaymentDocument.IsEdited = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteAddNewPaymentCommand() => !IsBusy && CountOfPaymentMethodsAvailableToUseInNewPayment > 0;

        #endregion

        #region EventHandlers

        /// <summary>
        /// In multi-payment mode the copy is edited offline, so only single mode passes edits
        /// through.
        /// </summary>
        protected virtual void OnEditedPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!SingleDocumentPaymentMode)
                return;

            var payment = (GridDocumentPayment)sender;

            // A new amount or method can change whether the payment goes to the terminal, and the
            // EET status with it.
            if (e.PropertyName.In(nameof(GridDocumentPayment.AcceptedAmountInCzk), nameof(GridDocumentPayment.PaymentMethodId)))
            {
                payment.PaymentTerminalStatus = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company).Status;
                SetEetStatus();
            }

            var documentWithMultiplePayments = (DocumentWithMultiplePaymentsBase<TDocumentItem>)Document;
            var documentPayment = documentWithMultiplePayments?.Payments.SingleOrDefault(i => i.Id == payment.Id);
            if (documentPayment != null)
            {
                // Properties are matched by name through reflection, so names that exist on the
                // grid row but not on DocumentPayment are ignored; a set that throws is logged and
                // nothing is persisted.
                var property = documentPayment.GetType().GetProperty(e.PropertyName);
                if (property != null)
                {
                    bool propertyValueSet = false;
                    try
                    {
                        property.SetValue(documentPayment, property.GetValue(payment));
                        propertyValueSet = true;
                        // When the method changes, rounding is recomputed and the rounded amounts
                        // are written back to the copy. If the copy raises change notifications
                        // for them, this handler runs again for AcceptedAmountInCzk and
                        // AcceptedAmount but stops there, because neither names PaymentMethodId.
                        UpdateRoundingIfPaymentMethodHasChanged(e.PropertyName, documentPayment, payment);
                    }
                    catch (Exception ex)
                    {
                        ExceptionService.LogException(ex);
                    }
                    // Persisting happens only after a successful set, so a failed copy leaves the
                    // stored payments as they were.
                    if (propertyValueSet)
                        SaveDocumentPaymentsToAppProps();
                }
            }
        }

        private void UpdateRoundingIfPaymentMethodHasChanged(string propertyName, DocumentPayment documentPayment, GridDocumentPayment gridDocumentPayment)
        {
            if (propertyName != nameof(GridDocumentPayment.PaymentMethodId))
                return;

            if (documentPayment == null)
                return;

            Document.SetDocumentRoundingByPayments();
            gridDocumentPayment.AcceptedAmountInCzk = documentPayment.AcceptedAmountInCzk;
            gridDocumentPayment.AcceptedAmount = documentPayment.AcceptedAmount;
        }

        protected override void DoAfterDocumentSet()
        {
            base.DoAfterDocumentSet();
            // Rows are built from the document's payments before the collection is assigned, so
            // they are not mirrored back into Document.Payments; a null document clears the grid.
            DocumentPayments = Document != null ? new ObservableCollection<GridDocumentPayment>(Document.Payments.Select(i => GridDocumentPayment.GetInstanceFromDocumentPayment(i, PaymentMethods))) : null;
        }

        /// <summary>
        /// Commits a payment into the grid by Id: an unknown Id is appended and a known Id replaces
        /// that row at its index. The grid always receives a fresh JSON copy, so the caller's
        /// object, usually EditedPayment, stays separate from the stored row.
        /// </summary>
        protected virtual async Task SavePayment(GridDocumentPayment payment, bool skipTerminalProcessing = false)
        {
            if (DocumentPayments == null)
                return;

            var existingPayment = DocumentPayments.SingleOrDefault(i => i.Id == payment.Id);
            var newPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(payment));
            if (existingPayment == null)
            {
                DocumentPayments.Add(newPayment);
            }
            else
            {
                existingPayment.IsEdited = false;
                var index = DocumentPayments.IndexOf(existingPayment);
                // Replacing raises a Replace event, which writes a copy to Document.Payments at
                // the same index, so the two lists have to keep the same order.
                DocumentPayments[index] = newPayment;
            }

            // Terminal processing works on the stored row, not on the caller's copy.
            if (!skipTerminalProcessing)
                await ProcessPaymentOnTerminal(newPayment);
        }

        /// <summary>
        /// Moves a row through the terminal states. It computes the row's status and asks for
        /// confirmation when required; when the row is ready it saves the document, charges the
        /// terminal, records the outcome and saves again.
        /// </summary>
        private async Task ProcessPaymentOnTerminal(GridDocumentPayment payment)
        {
            var statusAndAccounting = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company);

            // A row already charged successfully is never sent again, and its status is not
            // recomputed.
            if (payment.PaymentTerminalStatus.In(PaymentTerminalStatusEnum.Success))
                return;

            payment.PaymentTerminalStatus = statusAndAccounting.Status;

            if (payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.ConfirmRequest)
            {
                // The confirmation result replaces the status, so unless it comes back as
                // ReadyForRequest the row is not charged.
                payment.PaymentTerminalStatus = await PaymentTerminalHelper.ConfirmPaymentTerminalRequest(payment, Settings.TerminalPaymentConfirmation);
            }

            if (payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.ReadyForRequest)
            {
                // The document is saved before charging; if that save fails the terminal is never
                // contacted.
                var changePaymentTerminalStatusResult = await ResolvePaymentTerminalStatusChange(payment);
                if (!changePaymentTerminalStatusResult.Success)
                {
                    if (changePaymentTerminalStatusResult.ShowError)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, string.Format(Strings.SaveDocumentBeforePaymentTerminalFailed, changePaymentTerminalStatusResult.ErrorMessage), Strings.Ok);
                    }
                    return;
                }




                BusyMessage = Strings.Terminal;
                try
                {
                    var (success, variableSymbol) = await SendToPaymentTerminal(Settings, payment);
                    if (success)
                    {
                        // The accounting computed at the start records the successful charge. The
                        // count is re-raised because GetOfferedPaymentMethods offers a card method
                        // again once all of its rows are Success.
                        PaymentTerminalHelper.ResolveSuccessfulPaymentTerminal(payment, (success, variableSymbol), statusAndAccounting.Accounting);
                        RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
                    }
                    else
                    {
                        PaymentTerminalHelper.ResolveUnsuccessfulPaymentTerminal(payment);
                    }

                    // The charged row is a separate copy, so its terminal outcome is copied to the
                    // open editor when the editor shows the same payment.
                    if (EditedPayment != null && EditedPayment.Id == payment.Id)
                    {
                        EditedPayment.PaymentTerminalStatus = payment.PaymentTerminalStatus;
                        EditedPayment.VariableSymbol = payment.VariableSymbol;
                        EditedPayment.BankAccountPhIds = payment.BankAccountPhIds;
                    }
                }
                finally
                {
                    // Runs even when the terminal call throws, so the document is saved with
                    // whatever status the row ended in.
                    await ResolvePaymentTerminalStatusChange(payment);
                    BusyMessage = string.Empty;
                }
            }

        }

        /// <summary>
        /// Writes the row's terminal fields into the document payment and saves the document
        /// without reloading settings and with terminal processing skipped. Any exception is logged
        /// and returned in the result's ErrorMessage instead of being thrown.
        /// </summary>
        private async Task<SaveDocumentResult<TDocument, TDocumentItem>> ResolvePaymentTerminalStatusChange(GridDocumentPayment payment)
        {
            var result = new SaveDocumentResult<TDocument, TDocumentItem>();

            try
            {
                SetTerminalPaymentInfoToDocumentPayment(payment);
                result = await ProcessSaveDocument(skipSettingsReload: true, skipPaymentTerminalProcessing: true, SaveDocument);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        private void SetTerminalPaymentInfoToDocumentPayment(GridDocumentPayment gridDocumentPayment)
        {
            // Matches by Id; if the document or its payments are null, or no payment has that Id,
            // nothing is written or persisted.
            var documentPayment = ((DocumentWithMultiplePaymentsBase<TDocumentItem>)Document)?.Payments?.SingleOrDefault(i => i.Id == gridDocumentPayment.Id);
            if (documentPayment == null)
            {
                return;
            }

            documentPayment.PaymentTerminalStatus = gridDocumentPayment.PaymentTerminalStatus;
            documentPayment.VariableSymbol = gridDocumentPayment.VariableSymbol;
            documentPayment.BankAccountPhIds = gridDocumentPayment.BankAccountPhIds;
            SaveDocumentPaymentsToAppProps();
        }

        
        /// <summary>
        /// Does nothing in this class; it is virtual so a subclass can persist the payments. It is
        /// called after each mirrored grid change outside initialization and after each reflected
        /// or terminal update.
        /// </summary>
        protected virtual void SaveDocumentPaymentsToAppProps()
        {

        }

        /// <summary>
        /// Charges the payment's AcceptedAmountInCzk under the document number. Every failure is
        /// shown to the user and yields (false, null), so callers only need to read the tuple.
        /// </summary>
        private async Task<(bool Success, string VariableSymbol)> SendToPaymentTerminal(Models.Settings settings, GridDocumentPayment payment)
        {
            AppCenterEventService.InvokeEvent(new AppCenterPaymentTerminalUsedParams(settings.PaymentTerminalType));

            var result = (false, (string)null);
            var terminalSettings = new TerminalSettings(settings);
            var terminalData = new TerminalData() { TotalAmount = payment.AcceptedAmountInCzk, DocumentNumber = Document.DocumentNumber };

            try
            {
                var terminalResult = await new Velsara.Terminals.TerminalService(terminalSettings).ProcessPayment(terminalData);
                if (terminalResult.Success)
                {
                    result = (true, terminalResult.VariableSymbol);
                }
                else
                {
                    // A timeout gets a fixed message; other failures show the terminal's own
                    // response text.
                    if (terminalResult.Timeouted)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.Timeouted, Strings.Ok);
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, terminalResult.Response, Strings.Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ex.Message, Strings.Ok);
            }

            return result;
        }

        #endregion

        protected override async Task<bool> CheckDocumentBeforeSave(bool ignoreRefundAmount, bool skipPaymentTerminalProcessing)
        {
            // The open edit is committed first so the checks see it; whether it goes to the
            // terminal follows the caller's flag.
            if (EditedPayment != null)
            {
                await SavePayment(EditedPayment, skipTerminalProcessing: skipPaymentTerminalProcessing);
            }

            var result = await base.CheckDocumentBeforeSave(ignoreRefundAmount, skipPaymentTerminalProcessing);

            // The base result is returned only when the refund check is skipped or passes.
            // Otherwise the warning is shown and false is returned, whatever the base check
            // decided.
            if (ignoreRefundAmount || GetRefundAmountSaveConditionIfSupported())
                return result;

            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.PaidAmountWarning, Strings.Ok);

            return false;
        }

        /// <summary>
        /// Returns true when no payment awaits confirmation, or when the user agrees and every
        /// waiting payment ends up charged; declining the dialog returns false.
        /// </summary>
        private async Task<bool> ResolveWaitingTerminalPayments()
        {
            var resolved = false;
            var waitingPayments = GetWaitingTerminalPayments();

            if (!waitingPayments.Any())
            {
                resolved = true;
            }
            else
            {
                if (await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, string.Format(Strings.WaitingTerminalPaymentsWarning, waitingPayments.Count), Strings.Yes, Strings.No))
                {
                    foreach (var i in waitingPayments)
                    {
                        await ProcessPaymentOnTerminal(i);
                    }

                    // Recounted after processing, because a confirmation the user declines leaves
                    // a payment in ConfirmRequest and a failed save leaves it in ReadyForRequest.
                    var notCharged = waitingPayments.Any(i => i.PaymentTerminalStatus == PaymentTerminalStatusEnum.ReadyForRequest);
                    waitingPayments = GetWaitingTerminalPayments();
                    if (!notCharged && !waitingPayments.Any())
                    {
                        resolved = true;
                    }
                }
            }

            return resolved;
        }

        /// <summary>
        /// In single mode only the open copy is checked, because live edits happen there; otherwise
        /// every grid row in ConfirmRequest counts.
        /// </summary>
        private List<GridDocumentPayment> GetWaitingTerminalPayments()
        {
            var waitingPayments = new List<GridDocumentPayment>();
            if (SingleDocumentPaymentMode && EditedPayment != null)
            {
                if (EditedPayment.PaymentTerminalStatus == PaymentTerminalStatusEnum.ConfirmRequest)
                {
                    waitingPayments.Add(EditedPayment);
                }
            }
            else
            {
                waitingPayments.AddRange(DocumentPayments.Where(i => i.PaymentTerminalStatus == PaymentTerminalStatusEnum.ConfirmRequest));
            }
            return waitingPayments;
        }

        /// <summary>
        /// Returns null when no method is available. Besides building the row, it sets the
        /// document's rounding type from the chosen method's payment type before the row is added
        /// anywhere.
        /// </summary>
        private GridDocumentPayment CreateGridDocumentPayment(TDocument doc, ObservableCollection<GridDocumentPayment> payments, List<PaymentMethod> paymentMethods)
        {
            var firstPaymentMethod = GetFirstPaymentMethod(paymentMethods);
            if (firstPaymentMethod == null)
            {
                return null;
            }

            var newGridDocumentPayment = GridDocumentPayment.GetNewGridDocumentPayment(doc, paymentMethods);
            newGridDocumentPayment.PaymentMethodId = firstPaymentMethod.Id;
            newGridDocumentPayment.PaymentMethodPhId = firstPaymentMethod.PhId;

            Document.RoundingDocument = PaymentMethodHelper.GetRoundingDocumentTypeByPaymentType(newGridDocumentPayment.PaymentType);

            newGridDocumentPayment.AcceptedAmountInCzk = GetRemainingAcceptedAmountInCzk(doc, payments);
            return newGridDocumentPayment;
        }

        /// <summary>
        /// Prefers the company's default sale-voucher method when it is in the list, and otherwise
        /// takes the first entry; a null or empty list gives null.
        /// </summary>
        private PaymentMethod GetFirstPaymentMethod(List<PaymentMethod> methods)
        {
            PaymentMethod firstPaymentMethod = null;

            if (methods != null && methods.Any())
            {
                if (CompanyCacheProvider.SaleVouchersDefaultPaymentId.HasValue)
                {
                    firstPaymentMethod = methods.FirstOrDefault(i => i.Id == CompanyCacheProvider.SaleVouchersDefaultPaymentId.Value);
                }

                if (firstPaymentMethod == null)
                {
                    firstPaymentMethod = methods.First();
                }
            }

            return firstPaymentMethod;
        }

        /// <summary>
        /// The unpaid remainder, never negative. Example: a total of 500 with rows of 200 and 150
        /// gives 150; rows totalling 600 give 0.
        /// </summary>
        private decimal GetRemainingAcceptedAmountInCzk(TDocument doc, ObservableCollection<GridDocumentPayment> payments)
        {
            return Math.Max(decimal.Zero, doc.TotalPrice - payments.Sum(i => i.AcceptedAmountInCzk));
        }

        /// <summary>
        /// Fills an empty grid once per document, first from stored payments and then, if none
        /// survive, with one default row. The flag stops the collection handler from persisting
        /// while rows are added, but each add is still mirrored into Document.Payments.
        /// </summary>
        private void InitGridDocumentPayments()
        {
            GridDocumentPaymentsInitializationInProgress = true;

            try
            {
                if (Document == null)
                    return;

                if (DocumentPayments == null)
                {
                    DocumentPayments = new ObservableCollection<GridDocumentPayment>();
                }

                // Rows already present, such as those built from Document.Payments in
                // DoAfterDocumentSet, take precedence over stored ones.
                if (DocumentPayments.Any())
                {
                    return;
                }

                var documentPaymentsStored = GetDocumentPaymentsFromAppProps();
                if (documentPaymentsStored != null)
                {
                    //get rid of payments that are not relevant for the document
                    RemovePaymentsIfNeeded(documentPaymentsStored);

                    foreach (var documentPayment in documentPaymentsStored)
                    {
                        // A stored payment is restored when IsSet() is false for it or when a
                        // matching method still exists in PaymentMethods; all others are dropped.
                        if (!documentPayment.IsSet() || (PaymentMethods.FirstOrDefaultByPaymentIdentifier(documentPayment) != null))
                        {
                            DocumentPayments.Add(GridDocumentPayment.GetInstanceFromDocumentPayment(documentPayment, PaymentMethods));
                        }

                    }
                }

                if (DocumentPayments.Any())
                    return;

                // There is at least one row, pre-filled with the remaining amount, unless no
                // payment method is offered.
                var defaultPayment = CreateGridDocumentPayment(Document, DocumentPayments, OfferedPaymentMethods);
                if (defaultPayment != null)
                    DocumentPayments.Add(defaultPayment);
            }
            finally
            {
                GridDocumentPaymentsInitializationInProgress = false;
            }
        }

        /// <summary>
        /// Hook for subclasses to filter the stored list before it is restored; it returns nothing,
        /// so it has to edit the list in place. It is empty here.
        /// </summary>
        protected virtual void RemovePaymentsIfNeeded(List<DocumentPayment> storedDocumentPayments)
        {
        }

        /// <summary>
        /// Reads the stored list under the "DocumentPayments" application property key; a null
        /// result skips restoring.
        /// </summary>
        protected virtual List<DocumentPayment> GetDocumentPaymentsFromAppProps()
        {
            return ApplicationProperty.GetObjectPropertyValue<List<DocumentPayment>>("DocumentPayments");
        }

        private void InitSingleDocumentPaymentMode()
        {
            // Lifted comparison: 0 or 1 rows give true and 2 or more give false, while a null
            // collection gives false because null < 2 is false.
            SingleDocumentPaymentMode = DocumentPayments?.Count < 2;
        }

        protected virtual void SetDocumentPaymentsPaymentTerminalStatus()
        {
            if (DocumentPayments == null)
                return;

            foreach (var payment in DocumentPayments)
            {
                payment.PaymentTerminalStatus = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company).Status;
            }
        }

        /// <summary>
        /// Only raises the edited amount to a larger total and never lowers it. Example: a total of
        /// 1200 with an edited 1000 becomes 1200, and an edited 1500 stays.
        /// </summary>
        private void AdjustAcceptedAmountToNewDocumentTotalPrice()
        {
            if (EditedPayment != null && Document.TotalPrice > EditedPayment.AcceptedAmountInCzk)
            {
                EditedPayment.AcceptedAmountInCzk = Document.TotalPrice;
            }
        }

        protected override void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentPropertyChanged(sender, e);

            if (e.PropertyName == nameof(Document.TotalPrice))
            {
                RaisePropertyChanged(nameof(TotalPriceAmount));
            }
        }

        /// <summary>
        /// Keeps Document.Payments in step with the grid. It stores JSON copies, so grid rows and
        /// document payments are never the same objects.
        /// </summary>
        protected virtual void OnDocumentPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ExistsMorePayments));
            RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));

            SetEetStatus();

            if (e.Action.In(NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace))
            {
                RaisePropertyChanged(nameof(OfferedPaymentMethods));
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (GridDocumentPayment i in e.NewItems)
                {
                    var documentPayment = JsonConvert.DeserializeObject<DocumentPayment>(JsonConvert.SerializeObject(i));
                    Document.Payments.Add(documentPayment);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removal is by Id, so position does not matter here.
                Document.Payments.RemoveWhere(i => i.Id.In(e.OldItems.Cast<GridDocumentPayment>().Select(j => j.Id)));
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (GridDocumentPayment i in e.NewItems)
                {
                    // Replace is mapped by position: the new row's index in the grid is the index
                    // overwritten in Document.Payments. Example: replacing grid row 2 overwrites
                    // document payment 2.
                    var index = DocumentPayments.IndexOf(i);
                    Document.Payments[index] = JsonConvert.DeserializeObject<DocumentPayment>(JsonConvert.SerializeObject(i));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Document.Payments.Clear();
            }

            if (!GridDocumentPaymentsInitializationInProgress)
            {
                SaveDocumentPaymentsToAppProps();
            }

            // Rounding is recomputed from the payments after every change, and skipped when none
            // are left.
            if (Document.Payments.Any())
            {
                Document.SetDocumentRoundingByPayments();
            }

        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // IsAddNewPaymentVisible is derived from that count, so its change is passed on.
            if (args.PropertyName == nameof(CountOfPaymentMethodsAvailableToUseInNewPayment))
            {
                RaisePropertyChanged(nameof(IsAddNewPaymentVisible));
            }
            else if (args.PropertyName == nameof(SingleDocumentPaymentMode) && DocumentPayments != null && DocumentPayments.Count > 0)
            {
                foreach (var payment in DocumentPayments)
                {
                    payment.ShowAsSingle = SingleDocumentPaymentMode;
                }

                // Entering single mode loads a copy of the first row into EditedPayment, whose
                // setter then attaches the live-edit handler to it.
                if (SingleDocumentPaymentMode)
                {
                    EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(DocumentPayments.First()));
                }
            }
        }

        protected override void SetDocument(TDocument doc)
        {
            base.SetDocument(doc);

            SetEetStatus();
        }

        protected override async Task<bool> ProcessAdditionalOperationsBeforeDocumentSave()
        {
            // The base result is awaited but not used; only the outcome for waiting payments is
            // returned.
            await base.ProcessAdditionalOperationsBeforeDocumentSave();

            return await ResolveWaitingTerminalPayments();
        }

        /// <summary>
        /// Without a grid, the PaymentMethods list itself is returned in place of the base result.
        /// Otherwise methods are added to the base list: unused methods, the edited payment's own
        /// method when requested, and card methods whose rows, if any, are all Success.
        /// </summary>
        protected override List<PaymentMethod> GetOfferedPaymentMethods(bool includePaymentMethodUsedInEditedPayment)
        {
            var offeredPaymentMethods = base.GetOfferedPaymentMethods(includePaymentMethodUsedInEditedPayment);

            if (DocumentPayments == null)
            {
                offeredPaymentMethods = PaymentMethods;
            }
            else
            {
                var paymentMethodIdsUsed = DocumentPayments.Where(i => i.PaymentMethodId.HasValue).Select(i => i.PaymentMethodId.Value).ToList();

                foreach (var paymentMethod in PaymentMethods)
                {
                    // Example: a card row already charged with Success leaves the card method
                    // offered for a second row. A card row still in ReadyForRequest withdraws the
                    // method unless it is the edited payment's method.
                    if (paymentMethod.PaymentType == PaymentType.creditCard && DocumentPayments.Count(i => i.PaymentMethodId == paymentMethod.Id && !(i.PaymentTerminalStatus == PaymentTerminalStatusEnum.Success)) == 0)
                    {
                        //allow card makreting several times if terminal status is Success
                        offeredPaymentMethods.Add(paymentMethod);
                    }
                    else
                    {
                        if (includePaymentMethodUsedInEditedPayment && EditedPayment?.PaymentMethodId != null)
                        {
                            if (paymentMethod.Id == EditedPayment.PaymentMethodId.Value)
                            {
                                offeredPaymentMethods.Add(paymentMethod);
                                continue;
                            }
                        }
                        if (paymentMethod.Id.NotIn(paymentMethodIdsUsed))
                        {
                            offeredPaymentMethods.Add(paymentMethod);
                        }
                    }
                }
            }
            return offeredPaymentMethods;
        }

        protected override void OnKeyboardInputChanged(AcceptedHardwareKeyboardCharactersEnum input)
        {
            base.OnKeyboardInputChanged(input);

            switch (input)
            {
                case AcceptedHardwareKeyboardCharactersEnum.Delete:
                    {
                        // With nothing open, the last row itself, not a copy, becomes
                        // EditedPayment and is the one deleted.
                        if (EditedPayment == null)
                        {
                            EditedPayment = DocumentPayments.LastOrDefault();
                        }

                        // Deletion runs only when the command would allow it, so the last
                        // remaining row is kept.
                        if (CanExecuteDeletePaymentCommand(EditedPayment))
                        {
                            ExecuteDeletePaymentCommand(EditedPayment);
                        }
                    }
                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Insert:
                case AcceptedHardwareKeyboardCharactersEnum.Add:
                    {
                        if (CanExecuteAddNewPaymentCommand())
                        {
                            // The async command method is started without being awaited.
                            ExecuteAddNewPaymentCommand();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
