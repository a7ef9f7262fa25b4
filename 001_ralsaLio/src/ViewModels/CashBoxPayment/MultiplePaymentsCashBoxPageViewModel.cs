/*
 * Runs a cash box payment page where one document can be paid by several payments, and keeps a
 * grid list of payment rows in step with the document's own payment list. The grid collection is
 * watched, so each add, remove, replace or reset is copied into Document.Payments. Editing goes
 * through EditedPayment, a JSON copy that SavePayment writes back as a replacement row. Card
 * payments go to a payment terminal when saved, and the document is saved before and after each
 * terminal call. Before the document itself is saved, manual terminal payments, waiting automatic
 * ones and preauthorized ones are settled, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.PaymentTerminals;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Results;
using Velsara.Terminals.Models.TerminalData;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    /// <summary>
    /// Derived pages supply the EET status update and the refund amount check. The constraints tie
    /// the document to its item type, its repository and its creation event parameters, and require
    /// a document type that holds several payments.
    /// </summary>
    public abstract class MultiplePaymentsCashBoxPageViewModel<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams>
        : CashBoxPaymentPageViewModelBase<TDocument, TDocumentItem, TDocumentRepository, TDocumentCreatedEventParams>, IMultiplePaymentsCashBoxPageViewModel, IViewModelWithEditedPayment
        where TDocument : DocumentWithMultiplePaymentsBase<TDocumentItem>, IEetDocument, new()
        where TDocumentItem : Models.Documents.SaleVoucher.DocumentItem, new()
        where TDocumentRepository : Repositories.CompanyDatabase.Documents.DocumentRepositoryBase<TDocument, TDocumentItem>
        where TDocumentCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<TDocument, TDocumentItem>
    {
        /// <summary>
        /// Grid rows shown to the user. While this collection is assigned, its CollectionChanged
        /// handler copies each change into Document.Payments, so the two lists are meant to stay in
        /// the same order and length.
        /// </summary>
        private ObservableCollection<GridDocumentPayment> documentPayments;

        /// <summary>
        /// True when the page shows just one payment as a single form. It is set from the payment
        /// count and also by adding or deleting payments.
        /// </summary>
        private bool singleDocumentPaymentMode;

        /// <summary>
        /// Working copy of the payment being edited. Grid rows are changed only when SavePayment
        /// replaces a row with a copy of this object.
        /// </summary>
        private GridDocumentPayment editedPayment;

        protected MultiplePaymentsCashBoxPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        protected abstract void SetEetStatus();

        protected abstract bool GetRefundAmountSaveConditionIfSupported();

        /// <summary>
        /// Its change notice is raised from OnPropertyChanged whenever
        /// CountOfPaymentMethodsAvailableToUseInNewPayment is raised.
        /// </summary>
        public bool IsAddNewPaymentVisible => CountOfPaymentMethodsAvailableToUseInNewPayment > 0;

        public override bool AreMultiplePaymentsSupported => true;

        protected bool IsEetStatusChangeDisabled { get; set; }

        /// <summary>
        /// A null collection or a single row both give false, so the multi payment layout appears
        /// only from two rows upward.
        /// </summary>
        public bool ExistsMorePayments => DocumentPayments != null && DocumentPayments.Count > 1;

        public ObservableCollection<GridDocumentPayment> DocumentPayments
        {
            get => documentPayments;
            // The handler is detached from the old collection before the swap, so an old list
            // still held elsewhere can no longer write into Document.Payments.
            set
            {
                if (documentPayments != null)
                {
                    documentPayments.CollectionChanged -= OnDocumentPaymentsCollectionChanged;
                }

                documentPayments = value;
                RaisePropertyChanged(nameof(DocumentPayments));
                RaisePropertyChanged(nameof(ExistsMorePayments));
                RaisePropertyChanged(nameof(OfferedPaymentMethods));
                RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
                // Items passed in through a collection constructor raise no CollectionChanged, so
                // rows built from Document.Payments are not added to the document a second time.
                if (documentPayments != null)
                {
                    documentPayments.CollectionChanged += OnDocumentPaymentsCollectionChanged;
                }

                // Order matters here. The handler is already attached, so any row that
                // InitGridDocumentPayments adds from storage or as a default also reaches
                // Document.Payments. The terminal status is then computed for the final rows, and
                // single mode is chosen by their count. When the value is null and a document
                // exists, InitGridDocumentPayments assigns a new empty collection, which runs this
                // setter again from the start.
                InitGridDocumentPayments();
                SetDocumentPaymentsPaymentTerminalStatus();
                InitSingleDocumentPaymentMode();
                AdjustAcceptedAmountToNewDocumentTotalPrice();
            }
        }

        /// <summary>
        /// Raises the change notice only on a real change. OnPropertyChanged reacts to it by
        /// setting ShowAsSingle on every row and, in single mode, by refreshing EditedPayment.
        /// </summary>
        public bool SingleDocumentPaymentMode
        {
            get => singleDocumentPaymentMode;
            set
            {
                if (singleDocumentPaymentMode != value)
                {
                    singleDocumentPaymentMode = value;
                    RaisePropertyChanged(nameof(SingleDocumentPaymentMode));
                }
            }
        }

        /// <summary>
        /// Set while rows are loaded or created in InitGridDocumentPayments, so the collection
        /// handler does not write those rows back to storage.
        /// </summary>
        private bool GridDocumentPaymentsInitializationInProgress { get; set; }

        public GridDocumentPayment EditedPayment
        {
            get => editedPayment;
            // The handler always leaves the previous copy but is attached to the new one only in
            // single mode. In multi mode, edits to the copy stay local until SavePayment. In
            // single mode, the amounts are taken from the document's first payment, which assumes
            // Document.Payments has at least one entry at that point.
            set
            {
                if (editedPayment != null)
                {
                    editedPayment.PropertyChanged -= OnEditedPaymentPropertyChanged;
                }

                editedPayment = value;
                RaisePropertyChanged(nameof(EditedPayment));
                if (editedPayment != null)
                {
                    RaisePropertyChanged(nameof(OfferedPaymentMethods));
                    if (SingleDocumentPaymentMode)
                    {
                        editedPayment.AcceptedAmountInCzk = Document.Payments[0].AcceptedAmountInCzk;
                        editedPayment.AcceptedAmount = Document.Payments[0].AcceptedAmount;
                        editedPayment.PropertyChanged += OnEditedPaymentPropertyChanged;
                    }
                }
            }
        }

        #region Select Payment Command

        private DelegateCommand<GridDocumentPayment> selectPaymentCommand;

        public DelegateCommand<GridDocumentPayment> SelectPaymentCommand
        {
            get
            {
                return selectPaymentCommand ?? (selectPaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteSelectPaymentCommand, CanExecuteSelectPaymentCommand)
                           .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// Opening a row closes every other row, and a second tap on the same row closes it again.
        /// On opening, EditedPayment becomes a JSON deep copy, so typing in the form leaves the
        /// grid row untouched. IsEdited is cleared on the copy because that flag belongs to the
        /// grid row.
        /// </summary>
        private void ExecuteSelectPaymentCommand(GridDocumentPayment payment)
        {
            IsBusy = true;
            try
            {
                foreach (var item in DocumentPayments.Except(new[] { payment }))
                {
                    item.IsEdited = false;
                }

                payment.IsEdited = !payment.IsEdited;
                if (payment.IsEdited)
                {
                    EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(payment));
                    EditedPayment.IsEdited = false;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSelectPaymentCommand(GridDocumentPayment payment)
        {
            return !IsBusy;
        }

        #endregion

        #region Save Payment Command

        private DelegateCommand<GridDocumentPayment> savePaymentCommand;

        public DelegateCommand<GridDocumentPayment> SavePaymentCommand
        {
            get
            {
                return savePaymentCommand ?? (savePaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteSavePaymentCommand, CanExecuteSavePaymentCommand)
                           .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// Declared async void because it is the command delegate, so failures inside SavePayment
        /// are not returned to the caller. The finally block still resets IsBusy. EditedPayment is
        /// cleared only after the save and any terminal call have finished.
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

        private bool CanExecuteSavePaymentCommand(GridDocumentPayment payment)
        {
            return !IsBusy;
        }

        #endregion

        #region Delete Payment Command

        private DelegateCommand<GridDocumentPayment> deletePaymentCommand;

        public DelegateCommand<GridDocumentPayment> DeletePaymentCommand
        {
            get
            {
                return deletePaymentCommand ?? (deletePaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteDeletePaymentCommand, CanExecuteDeletePaymentCommand)
                           .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// Closes every row, then removes the row by Id. The collection handler removes the
        /// matching Id from Document.Payments. When one row remains, single mode is switched on,
        /// which through OnPropertyChanged makes EditedPayment a copy of that last row.
        /// </summary>
        private void ExecuteDeletePaymentCommand(GridDocumentPayment payment)
        {
            IsBusy = true;
            try
            {
                DocumentPayments.ForEach(i => { i.IsEdited = false; });
                DocumentPayments.RemoveWhere(i => i.Id == payment.Id);
                EditedPayment = null;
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
        /// Requires more than one row, so the last payment of a document can never be deleted this
        /// way.
        /// </summary>
        private bool CanExecuteDeletePaymentCommand(GridDocumentPayment payment)
        {
            return !IsBusy && DocumentPayments.Count > 1;
        }

        #endregion

        #region Add New Payment Command

        private DelegateCommand addNewPaymentCommand;

        public DelegateCommand AddNewPaymentCommand
        {
            get
            {
                return addNewPaymentCommand ?? (addNewPaymentCommand = new DelegateCommand(ExecuteAddNewPaymentCommand, CanExecuteAddNewPaymentCommand)
                           .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// The pending edit is saved first so it is not lost, and that save may run a terminal
        /// payment. EditedPayment is cleared before the new payment is built. The new payment's
        /// amount is the remaining amount, computed while that payment is not yet in the list.
        /// EditedPayment holds a copy, while the original is added to the grid, where the handler
        /// also adds it to Document.Payments.
        /// </summary>
        private async void ExecuteAddNewPaymentCommand()
        {
            IsBusy = true;
            try
            {
                // If there is any waiting payment in terminal user is asked if he knows what's going on. If not, cancel.
                if (!await ResolveWaitingAutomaticTerminalPayments())
                {
                    return;
                }

                SingleDocumentPaymentMode = false;
                if (EditedPayment != null)
                {
                    await SavePayment(EditedPayment);
                }

                foreach (var opened in DocumentPayments)
                {
                    opened.IsEdited = false;
                    opened.ShowAsSingle = false;
                }

                EditedPayment = null;
                var newPayment = CreateGridDocumentPayment(Document, DocumentPayments, OfferedPaymentMethods);
                EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(newPayment));
                DocumentPayments.Add(newPayment);
                newPayment.IsEdited = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteAddNewPaymentCommand()
        {
            return !IsBusy && CountOfPaymentMethodsAvailableToUseInNewPayment > 0;
        }

        #endregion

        #region Reverse Payment Command

        private DelegateCommand<GridDocumentPayment> reversePaymentCommand;

        public DelegateCommand<GridDocumentPayment> ReversePaymentCommand
        {
            get
            {
                return reversePaymentCommand ?? (reversePaymentCommand = new DelegateCommand<GridDocumentPayment>(ExecuteReversePaymentCommand, CanExecuteReversePaymentCommand)
                           .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// Reverses a terminal transaction using the payment's approval and preauthorization codes.
        /// On success, the payment is updated by the helper, the new status is copied to the
        /// document payment and the document is saved before the user is told. A timeout gets its
        /// own message, and any other failure shows the terminal's response text.
        /// </summary>
        private async void ExecuteReversePaymentCommand(GridDocumentPayment payment)
        {
            BusyMessage = Resources.Strings.Terminal;
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    var settings = new TerminalSettings(Settings);
                    var data = new ReversalTerminalData()
                    {
                        ApprovalCode = payment.ApprovalCode,
                        PreauthorizationCode = payment.PreauthorizationCode
                    };

                    var result = await new Velsara.Terminals.TerminalService(settings, ContainerProvider.Resolve<ralsaLio.PaymentTerminals.Log.IPaymentTerminalLogService>().LogData)
                        .ProcessReversal(data);
                    if (result.Success)
                    {
                        PaymentTerminalHelper.ResolveSuccessfulReversal(payment);
                        await ResolvePaymentTerminalStatusChange(payment);
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Notification, Resources.Strings.TransactionReversed,
                            Resources.Strings.Ok, null);
                    }
                    else
                    {
                        if (result.Timeouted)
                        {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.Timeouted,
                                Resources.Strings.Ok, null);
                        }
                        else
                        {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, result.Response, Resources.Strings.Ok, null);
                        }
                    }
                });
            }
        }

        private bool CanExecuteReversePaymentCommand(GridDocumentPayment payment)
        {
            return !IsBusy;
        }
        #endregion

        /// <summary>
        /// Runs only in single mode, where the edited copy is also the form for the document's only
        /// payment. A change of amount or method recomputes the terminal status and the EET status.
        /// Then the property of the same name is copied by reflection onto the document payment
        /// with the same Id. Names that DocumentPayment lacks are skipped, and a failed copy is
        /// logged and not written to storage.
        /// </summary>
        protected virtual void OnEditedPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!SingleDocumentPaymentMode)
            {
                return;
            }

            var payment = (GridDocumentPayment)sender;
            if (e.PropertyName.In(nameof(GridDocumentPayment.AcceptedAmountInCzk), nameof(GridDocumentPayment.PaymentMethodId)))
            {
                payment.PaymentTerminalStatus = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company).Status;
                SetEetStatus();
            }

            var documentPaymentForPropertyChange = Document?.Payments.SingleOrDefault(i => i.Id == payment.Id);
            if (documentPaymentForPropertyChange != null)
            {
                var paymentProperty = documentPaymentForPropertyChange.GetType().GetProperty(e.PropertyName);
                if (paymentProperty != null)
                {
                    var propertyUpdated = false;
                    try
                    {
                        paymentProperty.SetValue(documentPaymentForPropertyChange, paymentProperty.GetValue(payment));
                        propertyUpdated = true;
                        UpdateRoundingIfPaymentMethodHasChanged(e.PropertyName, documentPaymentForPropertyChange, payment);
                    }
                    catch (Exception exception)
                    {
                        ExceptionService.LogException(exception);
                    }

                    if (propertyUpdated)
                    {
                        SaveDocumentPaymentsToAppProps();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a method change, because the method decides document rounding.
        /// SetDocumentRoundingByPayments can change the document payment's amounts, and they are
        /// copied back into the grid payment so the form shows the rounded figures.
        /// </summary>
        private void UpdateRoundingIfPaymentMethodHasChanged(string propertyName, DocumentPayment documentPayment, GridDocumentPayment gridDocumentPayment)
        {
            if (propertyName != nameof(DocumentPayment.PaymentMethodId))
            {
                return;
            }

            if (documentPayment == null)
            {
                return;
            }

            Document.SetDocumentRoundingByPayments();
            gridDocumentPayment.AcceptedAmountInCzk = documentPayment.AcceptedAmountInCzk;
            gridDocumentPayment.AcceptedAmount = documentPayment.AcceptedAmount;
        }

        /// <summary>
        /// Builds a fresh row for each document payment and assigns the collection through the
        /// property, so the setter runs its whole initialization. With no document, the grid list
        /// becomes null.
        /// </summary>
        protected override void DoAfterDocumentSet()
        {
            base.DoAfterDocumentSet();
            DocumentPayments = Document != null
            ? new ObservableCollection<GridDocumentPayment>(Document.Payments.Select(i => GridDocumentPayment.GetInstanceFromDocumentPayment(i, PaymentMethods)))
            : null;
        }

        /// <summary>
        /// Saves a JSON copy, not the passed object, so the caller's copy stays detached from the
        /// grid. A new Id is appended, and the handler appends it to Document.Payments. A known Id
        /// is replaced at the same index, and the handler replaces the document payment at that
        /// same index. Terminal processing then works on the saved copy, and
        /// ProcessPaymentOnTerminal copies its result back into EditedPayment when the Ids match.
        /// </summary>
        protected virtual async Task SavePayment(GridDocumentPayment payment, bool skipTerminalProcessing = false)
        {
            if (DocumentPayments == null)
            {
                return;
            }

            var existingPayment = DocumentPayments.SingleOrDefault(i => i.Id == payment.Id);
            var paymentToSave = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(payment));
            if (existingPayment == null)
            {
                DocumentPayments.Add(paymentToSave);
            }
            else
            {
                existingPayment.IsEdited = false; //to hide SavePayment button in case of multiple payments view.
                var existingIndex = DocumentPayments.IndexOf(existingPayment);
                DocumentPayments[existingIndex] = paymentToSave;
            }

            if (!skipTerminalProcessing)
            {
                await ProcessPaymentOnTerminal(paymentToSave);
            }
        }

        private async Task ProcessPaymentOnTerminal(GridDocumentPayment payment)
        {
            // Payments already charged or preauthorized, and payments finished manually, are never
            // sent again.
            if (payment.PaymentTerminalStatus.In(PaymentTerminalStatusEnum.Success, PaymentTerminalStatusEnum.PreAuthorized)
                || payment.IsManualPaymentTerminalFinishActive)
            {
                return;
            }

            var statusAndAccounting = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company);
            payment.PaymentTerminalStatus = statusAndAccounting.Status;
            // Waiting means the terminal call still needs the user's confirmation, and the helper
            // returns the status that follows from the answer.
            if (payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.Waiting)
            {
                payment.PaymentTerminalStatus = await PaymentTerminalHelper.ConfirmPaymentTerminalRequest(payment, Settings.TerminalPaymentConfirmation);
            }

            // Only an InProgress status leads to a terminal call. Any other status, such as one
            // for a method that does not use a terminal, ends here after the status has been set.
            if (payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.InProgress)
            {
                // payment status is later changed during terminal processing, so we need to save the status now.
                var saveDocumentResult = await ResolvePaymentTerminalStatusChange(payment);
                if (!saveDocumentResult.Success)
                {
                    if (saveDocumentResult.ShowError)
                    {
                        await DependencyService.Get<IDialogService>()
                            .ShowDialogAsync(Resources.Strings.Error, string.Format(Resources.Strings.SaveDocumentBeforePaymentTerminalFailed, saveDocumentResult.ErrorMessage), Resources.Strings.Ok, null);
                    }

                    // The payment stays InProgress and nothing is charged.
                    // ResolveWaitingAutomaticTerminalPayments treats that as not charged.
                    return;
                }

                BusyMessage = Resources.Strings.Terminal;
                try
                {
                    var result = await SendPaymentToTerminal(Settings, payment);
                    if (result != null && result.Success)
                    {
                        PaymentTerminalHelper.ResolveSuccessfulPaymentTerminal(payment, result, statusAndAccounting.PaymentMethodAccounting);
                        // A card method can be offered again once its payments have succeeded, so
                        // the count of methods for a new payment may change here.
                        RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
                    }
                    else
                    {
                        PaymentTerminalHelper.ResolveUnsuccessfulPaymentTerminal(payment);
                    }

                    // The terminal result is written to the grid copy, so the open form is updated
                    // too, or a later SavePayment of the form would overwrite it with old values.
                    if (EditedPayment != null && EditedPayment.Id == payment.Id)
                    {
                        EditedPayment.PaymentTerminalStatus = payment.PaymentTerminalStatus;
                        EditedPayment.VariableSymbol = payment.VariableSymbol;
                        EditedPayment.BankAccountPhIds = payment.BankAccountPhIds;
                        EditedPayment.ApprovalCode = payment.ApprovalCode;
                        EditedPayment.PrimaryAccountNumber = payment.PrimaryAccountNumber;
                        EditedPayment.SequenceId = payment.SequenceId;
                        EditedPayment.PreauthorizationCode = payment.PreauthorizationCode;
                    }
                }
                finally
                {
                    // Runs even when the terminal call failed or threw, so the final status always
                    // reaches the document and the document is saved.
                    await ResolvePaymentTerminalStatusChange(payment);
                    BusyMessage = string.Empty;
                }
            }
        }

        /// <summary>
        /// Only preauthorized payments are completed. A failed completion leaves the status as it
        /// is, so the payment is still counted as preauthorized afterwards.
        /// </summary>
        private async Task ProcessCompletionOfPreauthorizationOnTerminal(GridDocumentPayment payment)
        {
            if (payment.PaymentTerminalStatus != PaymentTerminalStatusEnum.PreAuthorized)
            {
                return;
            }

            BusyMessage = Resources.Strings.CompletionOfPreauthorization;
            try
            {
                var result = await SendCompletionOfPreauthorizationToTerminal(Settings, payment);
                if (result != null && result.Success)
                {
                    PaymentTerminalHelper.ResolveSuccessfulCompeltionOfPreauthorization(payment);
                }

                if (EditedPayment != null && EditedPayment.Id == payment.Id)
                {
                    EditedPayment.PaymentTerminalStatus = payment.PaymentTerminalStatus;
                }
            }
            finally
            {
                await ResolvePaymentTerminalStatusChange(payment);
                BusyMessage = string.Empty;
            }
        }

        /// <summary>
        /// Copies the grid payment's terminal fields into the document payment and saves the
        /// document. An exception is logged and its message is put in the returned result instead
        /// of being rethrown.
        /// </summary>
        private async Task<Utils.SaveDocumentResult<TDocument, TDocumentItem>> ResolvePaymentTerminalStatusChange(GridDocumentPayment payment)
        {
            var result = new Utils.SaveDocumentResult<TDocument, TDocumentItem>();
            try
            {
                SetTerminalPaymentInfoToDocumentPayment(payment);
                result = await ProcessSaveDocument(true, true, SaveDocument);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                result.ErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Only the terminal status, variable symbol and bank account fields are copied, and only
        /// when a document payment with the same Id exists. Storage is updated after the copy.
        /// </summary>
        private void SetTerminalPaymentInfoToDocumentPayment(GridDocumentPayment gridDocumentPayment)
        {
            var documentPaymentForSetTerminalStatus = Document?.Payments?.SingleOrDefault(i => i.Id == gridDocumentPayment.Id);
            if (documentPaymentForSetTerminalStatus == null)
            {
                return;
            }

            documentPaymentForSetTerminalStatus.PaymentTerminalStatus = gridDocumentPayment.PaymentTerminalStatus;
            documentPaymentForSetTerminalStatus.VariableSymbol = gridDocumentPayment.VariableSymbol;
            documentPaymentForSetTerminalStatus.BankAccountPhIds = gridDocumentPayment.BankAccountPhIds;
            SaveDocumentPaymentsToAppProps();
        }

        /// <summary>
        /// Empty hook; derived pages can override it to keep payments in application storage.
        /// </summary>
        protected virtual void SaveDocumentPaymentsToAppProps()
        {
        }

        /// <summary>
        /// Reports terminal use, then sends the accepted amount and document number as a purchase.
        /// Failures are shown to the user here, so callers only check Success.
        /// </summary>
        private async Task<PaymentTerminalResult> SendPaymentToTerminal(Settings settings, GridDocumentPayment payment)
        {
            AppCenterEventService.InvokeEvent(new AppCenterPaymentTerminalUsedParams(settings.PaymentTerminalType));
            PaymentTerminalResult terminalResult = null;
            var data = new TerminalSettings(settings);
            var purchaseTerminalData = new PaymentTerminalData()
            {
                TotalAmount = payment.AcceptedAmountInCzk,
                DocumentNumber = Document.DocumentNumber
            };
            // For this terminal type, partial approval is always allowed. Preauthorization is
            // allowed unless the document is being finished with a single payment. For example,
            // finishing with one payment gives false, while finishing with two payments gives
            // true.
            if (data.PaymentTerminalType == PaymentTerminalTypeEnum.IngenicoCsob)
            {
                purchaseTerminalData.IsPartialApprovementEnabled = true;
                purchaseTerminalData.IsPreauthorizationEnabled = !IsDocumentFinishing || DocumentPayments.Count > 1;
            }

            try
            {
                terminalResult = await new Velsara.Terminals.TerminalService(data, ContainerProvider.Resolve<ralsaLio.PaymentTerminals.Log.IPaymentTerminalLogService>().LogData)
                                    .ProcessPayment(purchaseTerminalData);
                if (!terminalResult.Success)
                {
                    if (terminalResult.Timeouted)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.Timeouted, Resources.Strings.Ok, null);
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, terminalResult.Response, Resources.Strings.Ok, null);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, exception.Message, Resources.Strings.Ok, null);
            }

            // This is null when the terminal call threw. The caller then treats the payment as
            // unsuccessful.
            return terminalResult;
        }

        /// <summary>
        /// Completes an earlier preauthorization with the codes, account number and sequence id
        /// stored on the payment at authorization time. Errors are shown here, and null is returned
        /// when the call throws.
        /// </summary>
        private async Task<CompletionOfPreauthorizationTerminalResult> SendCompletionOfPreauthorizationToTerminal(Settings settings, GridDocumentPayment payment)
        {
            CompletionOfPreauthorizationTerminalResult terminalResult = null;
            var data = new TerminalSettings(settings);
            var purchaseTerminalData = new CompletionOfPreauthorizationTerminalData()
            {
                TotalAmount = payment.AcceptedAmountInCzk,
                ApprovalCode = payment.ApprovalCode,
                PreauthorizationCode = payment.PreauthorizationCode,
                PrimaryAccountNumber = payment.PrimaryAccountNumber,
                SequenceId = payment.SequenceId
            };

            try
            {
                terminalResult = await new Velsara.Terminals.TerminalService(data, ContainerProvider.Resolve<ralsaLio.PaymentTerminals.Log.IPaymentTerminalLogService>().LogData)
                                    .ProcessCompletionOfPreauthorization(purchaseTerminalData);
                if (!terminalResult.Success)
                {
                    if (terminalResult.Timeouted)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.Timeouted, Resources.Strings.Ok, null);
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, terminalResult.Response, Resources.Strings.Ok, null);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, exception.Message, Resources.Strings.Ok, null);
            }

            return terminalResult;
        }

        /// <summary>
        /// The open edit is first written into the grid, running the terminal unless skipping is
        /// requested. The base check always runs, but its result counts only when the refund amount
        /// is ignored or the derived page accepts it. Otherwise a paid amount warning is shown and
        /// false is returned.
        /// </summary>
        protected override async Task<bool> CheckDocumentBeforeSave(bool ignoreRefundAmount, bool skipPaymentTerminalProcessing)
        {
            if (EditedPayment != null)
            {
                // Checks edited payment
                await SavePayment(EditedPayment, skipPaymentTerminalProcessing);
            }

            var baseCheckResult = await base.CheckDocumentBeforeSave(ignoreRefundAmount, skipPaymentTerminalProcessing);

            if (ignoreRefundAmount || GetRefundAmountSaveConditionIfSupported())
            {
                return baseCheckResult;
            }

            await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.PaidAmountWarning, Resources.Strings.Ok, null);
            return false;
        }

        /// <summary>
        /// Returns true at once when nothing is waiting. Otherwise the user confirms with the
        /// number of waiting payments, and No returns false. Each waiting payment is then
        /// processed. The result is true only if none was left InProgress and none still waits. For
        /// example, two waiting payments where one document save fails give false.
        /// </summary>
        private async Task<bool> ResolveWaitingAutomaticTerminalPayments()
        {
            var waitingPayments = GetWaitingAutomaticTerminalPayments();
            if (!waitingPayments.Any())
            {
                return true;
            }

            if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Warning, string.Format(Resources.Strings.WaitingTerminalPaymentsWarning, waitingPayments.Count), Resources.Strings.Yes, Resources.Strings.No))
            {
                return false;
            }

            foreach (var payment in waitingPayments)
            {
                await ProcessPaymentOnTerminal(payment);
            }

            // A failed save before the terminal call leaves a payment in InProgress, not charged.
            var notCharged = waitingPayments.Any(i => i.PaymentTerminalStatus == PaymentTerminalStatusEnum.InProgress);
            waitingPayments = GetWaitingAutomaticTerminalPayments();
            return !notCharged && !waitingPayments.Any();
        }

        /// <summary>
        /// Tries to complete each preauthorized grid payment, then checks again. The result is true
        /// only when no preauthorized payment remains, so one failed completion stops the document
        /// save.
        /// </summary>
        private async Task<bool> ResolvePreauthorizedTerminalPayments()
        {
            var preauthorizedPayments = GetPreauthorizedTerminalPayments();
            if (!preauthorizedPayments.Any())
            {
                return true;
            }

            foreach (var payment in preauthorizedPayments)
            {
                await ProcessCompletionOfPreauthorizationOnTerminal(payment);
            }

            preauthorizedPayments = GetPreauthorizedTerminalPayments();
            return !preauthorizedPayments.Any();
        }

        /// <summary>
        /// Every manually finished payment needs a manual variable symbol. The first one without it
        /// is named in a warning and false is returned before any payment is changed. Only then is
        /// each manual payment processed.
        /// </summary>
        private async Task<bool> ResolveManualTerminalPayments()
        {
            var manualPayments = GetManualTerminalPayments();
            if (!manualPayments.Any())
            {
                return true;
            }

            var unfinishedPayments = manualPayments.Where(p => string.IsNullOrWhiteSpace(p.ManualVariableSymbol)).ToList();
            if (unfinishedPayments.Any())
            {
                await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Resources.Strings.Warning, string.Format(Resources.Strings.AddVariableSymbol, unfinishedPayments.First().Name), Resources.Strings.Ok, null);
                return false;
            }

            foreach (var manualPayment in manualPayments)
            {
                ProcessManualTerminalPayment(manualPayment);
            }

            return true;
        }

        /// <summary>
        /// Computes the new status and bank account fields and takes the manual variable symbol.
        /// The payment is changed and the document payment updated only when one of the three
        /// values differs from before. The bank account fields come from the accounting's bank
        /// account, and stay null without accounting.
        /// </summary>
        private void ProcessManualTerminalPayment(GridDocumentPayment manualPayment)
        {
            var oldPaymentTerminalStatus = manualPayment.PaymentTerminalStatus;
            var oldBankAccountPhIds = manualPayment.BankAccountPhIds;
            var oldVariableSymbol = manualPayment.VariableSymbol;

            var newPaymentTerminalStatusAndAccounting = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(manualPayment, PaymentMethods, Settings, Company);
            var newPaymentTerminalStatus = newPaymentTerminalStatusAndAccounting.Status;
            string newBankAccountPhIds = null;
            if (newPaymentTerminalStatusAndAccounting.PaymentMethodAccounting != null)
            {
                newBankAccountPhIds = ContainerProvider.Resolve<Repositories.CompanyDatabase.BankAccountRepository>().GetBankAccountPhIds(newPaymentTerminalStatusAndAccounting.PaymentMethodAccounting.BankAccountId);
            }

            var newVariableSymbol = manualPayment.ManualVariableSymbol;

            if (oldPaymentTerminalStatus != newPaymentTerminalStatus
                || oldBankAccountPhIds != newBankAccountPhIds
                || oldVariableSymbol != newVariableSymbol)
            {
                manualPayment.PaymentTerminalStatus = newPaymentTerminalStatus;
                manualPayment.VariableSymbol = newVariableSymbol;
                manualPayment.BankAccountPhIds = newBankAccountPhIds;
                SetTerminalPaymentInfoToDocumentPayment(manualPayment);
            }
        }

        /// <summary>
        /// Waiting automatic payments are Waiting payments that are not finished manually, so the
        /// two selections never overlap.
        /// </summary>
        private List<GridDocumentPayment> GetWaitingAutomaticTerminalPayments()
        {
            bool IsWaitingAutomaticTerminalPayment(GridDocumentPayment payment)
                        => payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.Waiting && !payment.IsManualPaymentTerminalFinishActive;

            return GetWaitingTerminalPayments(IsWaitingAutomaticTerminalPayment);
        }

        private List<GridDocumentPayment> GetManualTerminalPayments()
        {
            bool IsWaitingManualTerminalPayment(GridDocumentPayment payment)
                        => payment.IsManualPaymentTerminalFinishActive;

            return GetWaitingTerminalPayments(IsWaitingManualTerminalPayment);
        }

        /// <summary>
        /// In single mode with an open form, only the edited copy is checked, because it holds the
        /// current values for the only payment. Otherwise the grid rows are filtered. The result is
        /// a new list, so callers can loop over it while rows change.
        /// </summary>
        private List<GridDocumentPayment> GetWaitingTerminalPayments(Func<GridDocumentPayment, bool> isWaitingManualTerminalPaymentFunc)
        {
            var payments = new List<GridDocumentPayment>();
            if (SingleDocumentPaymentMode && EditedPayment != null)
            {
                if (isWaitingManualTerminalPaymentFunc(EditedPayment))
                {
                    payments.Add(EditedPayment);
                }
            }
            else
            {
                payments.AddRange(DocumentPayments.Where(isWaitingManualTerminalPaymentFunc));
            }

            return payments;
        }

        /// <summary>
        /// Always reads the grid rows, also in single mode.
        /// </summary>
        private List<GridDocumentPayment> GetPreauthorizedTerminalPayments()
        {
            return DocumentPayments
                .Where(payment => payment.PaymentTerminalStatus == PaymentTerminalStatusEnum.PreAuthorized)
                .ToList();
        }

        /// <summary>
        /// Returns null when no method is offered. Otherwise the new payment gets the default
        /// method, the page's document rounding is set from that method's payment type, and the
        /// amount is whatever the given payments leave unpaid.
        /// </summary>
        private GridDocumentPayment CreateGridDocumentPayment(TDocument doc, ObservableCollection<GridDocumentPayment> payments, List<PaymentMethod> paymentMethods)
        {
            var defaultPaymentMethod = GetFirstPaymentMethod(paymentMethods);
            if (defaultPaymentMethod == null)
            {
                return null;
            }

            var newGridDocumentPayment = GridDocumentPayment.GetNewGridDocumentPayment(doc, paymentMethods);
            newGridDocumentPayment.PaymentMethodId = defaultPaymentMethod.Id;
            newGridDocumentPayment.PaymentMethodPhId = defaultPaymentMethod.PhId;
            Document.RoundingDocument = PaymentMethodHelper.GetRoundingDocumentTypeByPaymentType(newGridDocumentPayment.PaymentType);
            newGridDocumentPayment.AcceptedAmountInCzk = GetRemainingAcceptedAmountInCzk(doc, payments);
            return newGridDocumentPayment;
        }

        /// <summary>
        /// Uses stored default payment when available, otherwise first item in records.
        /// Returns null when collection of payments is null or empty.
        /// </summary>
        /// <param name="methods"></param>
        /// <returns></returns>
        private PaymentMethod GetFirstPaymentMethod(List<PaymentMethod> methods)
        {
            PaymentMethod defaultPaymentMethodToApply = null;
            if (methods != null && methods.Any())
            {
                if (CompanyCacheProvider.SaleVouchersDefaultPaymentId.HasValue)
                {
                    defaultPaymentMethodToApply = methods.FirstOrDefault(i => i.Id == CompanyCacheProvider.SaleVouchersDefaultPaymentId.Value);
                }

                if (defaultPaymentMethodToApply == null)
                {
                    defaultPaymentMethodToApply = methods.First();
                }
            }

            return defaultPaymentMethodToApply;
        }

        /// <summary>
        /// Gets remaining amount to be paid for document. If any payment are present, total sum of these accepted amounts gets subtracted.
        /// Gets maximum of that and 0.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="payments"></param>
        /// <returns></returns>
        private decimal GetRemainingAcceptedAmountInCzk(TDocument doc, ObservableCollection<GridDocumentPayment> payments)
        {
            // For example, a total of 100 with payments of 30 and 50 gives 20, and payments of 80
            // and 40 give 0 instead of −20.
            return Math.Max(0, doc.TotalPrice - payments.Sum(i => i.AcceptedAmountInCzk));
        }

        /// <summary>
        /// Fills an empty grid once per collection. Stored payments come first, and a default
        /// payment is created only when storage gives none. The flag is reset in finally, also on
        /// the early returns.
        /// </summary>
        private void InitGridDocumentPayments()
        {
            GridDocumentPaymentsInitializationInProgress = true;
            try
            {
                if (Document == null)
                {
                    return;
                }

                if (DocumentPayments == null)
                {
                    DocumentPayments = new ObservableCollection<GridDocumentPayment>();
                }

                if (DocumentPayments.Any()) //prevents from adding from storage every time when payments are changed.
                {
                    return; //payments are refreshing only when DocumentPayments are loaded for the first time (or are newly loaded).
                }

                var documentPaymentsFromAppProps = GetDocumentPaymentsFromAppProps();
                if (documentPaymentsFromAppProps != null)
                {
                    // Derived pages can drop stored payments before they are shown.
                    RemovePaymentsIfNeeded(documentPaymentsFromAppProps);
                    foreach (var documentPaymentsFromApp in documentPaymentsFromAppProps)
                    {
                        // A stored payment is kept when it is not set, or when its method can
                        // still be found among the current methods. A set payment whose method is
                        // gone is dropped.
                        if (!documentPaymentsFromApp.IsSet() || PaymentMethods.FirstOrDefaultByPaymentIdentifier(documentPaymentsFromApp) != null)
                        {
                            DocumentPayments.Add(GridDocumentPayment.GetInstanceFromDocumentPayment(documentPaymentsFromApp, PaymentMethods));
                        }
                    }
                }

                if (DocumentPayments.Any())
                {
                    return;
                }

                // When storage gave no payments, a single default payment is created for the
                // remaining amount. CreateGridDocumentPayment returns null when no method is
                // offered, and then nothing is added here.
                var defaultPayment = CreateGridDocumentPayment(Document, DocumentPayments, OfferedPaymentMethods);
                if (defaultPayment != null)
                {
                    DocumentPayments.Add(defaultPayment);
                }
            }
            finally
            {
                GridDocumentPaymentsInitializationInProgress = false;
            }
        }

        protected virtual void RemovePaymentsIfNeeded(List<DocumentPayment> storedDocumentPayments)
        {
        }

        /// <summary>
        /// Reads the list stored under the name DocumentPayments. Derived pages can change where
        /// the list comes from.
        /// </summary>
        protected virtual List<DocumentPayment> GetDocumentPaymentsFromAppProps()
        {
            return ApplicationProperty.GetObjectPropertyValue<List<DocumentPayment>>(nameof(DocumentPayments));
        }

        private void InitSingleDocumentPaymentMode()
        {
            // With a null collection the lifted comparison is false, so single mode is off. With
            // zero or one row it is on.
            SingleDocumentPaymentMode = DocumentPayments?.Count < 2;
        }

        /// <summary>
        /// Recomputes each row's status from its method, the settings and the company, so statuses
        /// follow the current configuration after loading.
        /// </summary>
        protected virtual void SetDocumentPaymentsPaymentTerminalStatus()
        {
            if (DocumentPayments == null)
            {
                return;
            }

            foreach (var payment in DocumentPayments)
            {
                payment.PaymentTerminalStatus = PaymentTerminalHelper.GetPaymentTerminalStatusAndAccounting(payment, PaymentMethods, Settings, Company).Status;
            }
        }

        /// <summary>
        /// Only ever raises the edited amount. For example, a total of 500 with 300 in the form
        /// sets the form to 500, while 600 in the form stays 600.
        /// </summary>
        private void AdjustAcceptedAmountToNewDocumentTotalPrice()
        {
            if (EditedPayment != null && Document.TotalPrice > EditedPayment.AcceptedAmountInCzk)
            {
                EditedPayment.AcceptedAmountInCzk = Document.TotalPrice;
            }
        }

        /// <summary>
        /// The shown total follows changes of the document's total price.
        /// </summary>
        protected override void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Document.TotalPrice))
            {
                RaisePropertyChanged(nameof(TotalPriceAmount));
            }
        }

        /// <summary>
        /// Mirrors each grid change into Document.Payments as JSON copies, so the document never
        /// shares objects with the grid. Method lists are refreshed only for added or replaced
        /// rows, whose method can make another method unavailable.
        /// </summary>
        protected virtual void OnDocumentPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ExistsMorePayments));
            RaisePropertyChanged(nameof(CountOfPaymentMethodsAvailableToUseInNewPayment));
            SetEetStatus();
            if (e.Action.In(NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace))
            {
                // To get proper list of payment methods available for selection (only for new and replaced ones)
                RaisePropertyChanged(nameof(OfferedPaymentMethods));
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (GridDocumentPayment paymentAdded in e.NewItems)
                {
                    var documentPayment = JsonConvert.DeserializeObject<DocumentPayment>(JsonConvert.SerializeObject(paymentAdded));
                    Document.Payments.Add(documentPayment);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                Document.Payments.RemoveWhere(i => i.Id.In(e.OldItems.Cast<GridDocumentPayment>().Select(j => j.Id)));
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // The document payment at the same index is replaced, which relies on both lists
                // keeping the same order.
                foreach (GridDocumentPayment paymentChanged in e.NewItems)
                {
                    var index = DocumentPayments.IndexOf(paymentChanged);
                    Document.Payments[index] = JsonConvert.DeserializeObject<DocumentPayment>(JsonConvert.SerializeObject(paymentChanged));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Document.Payments.Clear();
            }

            // Skipped during initialization, so rows just loaded from storage are not written
            // straight back.
            if (!GridDocumentPaymentsInitializationInProgress)
            {
                SaveDocumentPaymentsToAppProps();
            }

            // Rounding is set only when the document has at least one payment.
            if (Document.Payments.Any())
            {
                Document.SetDocumentRoundingByPayments();
            }
        }

        /// <summary>
        /// The add payment visibility follows the method count, and the method returns at once
        /// after that. A change of single mode sets ShowAsSingle on every row. Turning it on makes
        /// EditedPayment a copy of the first row, which attaches the edit handler.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(CountOfPaymentMethodsAvailableToUseInNewPayment))
            {
                RaisePropertyChanged(nameof(IsAddNewPaymentVisible));
                return;
            }

            if (args.PropertyName == nameof(SingleDocumentPaymentMode)
                && DocumentPayments != null && DocumentPayments.Count > 0)
            {
                foreach (var item in DocumentPayments)
                {
                    item.ShowAsSingle = SingleDocumentPaymentMode;
                }

                if (SingleDocumentPaymentMode)
                {
                    EditedPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(JsonConvert.SerializeObject(DocumentPayments.First()));
                }
            }
        }

        /// <summary>
        /// The EET status is refreshed right after each new document is set.
        /// </summary>
        protected override void SetDocument(TDocument doc)
        {
            base.SetDocument(doc);
            SetEetStatus();
        }

        /// <summary>
        /// Order matters. Manual payments are checked first, so a missing variable symbol stops the
        /// save before any terminal call. Then waiting automatic payments are charged after the
        /// user confirms. Last, preauthorizations are completed. Any false stops the document save.
        /// </summary>
        protected override async Task<bool> ProcessAdditionalOperationsBeforeDocumentSave()
        {
            if (!await base.ProcessAdditionalOperationsBeforeDocumentSave())
            {
                return false;
            }

            // Transforms edited payments and make transactions to terminal
            if (!await ResolveManualTerminalPayments())
            {
                return false;
            }

            if (!await ResolveWaitingAutomaticTerminalPayments())
            {
                return false;
            }

            if (!await ResolvePreauthorizedTerminalPayments())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Without grid rows, all methods replace the base list. Otherwise a card method stays
        /// available while every payment using it has succeeded or is preauthorized. Any other
        /// method is offered when it is unused, or when it is the edited payment's method and that
        /// is requested. For example, a cash method used by one row is hidden from a new payment
        /// but kept for the form editing that row.
        /// </summary>
        protected override List<PaymentMethod> GetOfferedPaymentMethods(bool includePaymentMethodUsedInEditedPayment)
        {
            var methods = base.GetOfferedPaymentMethods(includePaymentMethodUsedInEditedPayment);
            if (DocumentPayments == null)
            {
                methods = PaymentMethods;
            }
            else
            {
                var usedPaymentMethods = DocumentPayments
                    .Where(i => i.PaymentMethodId.HasValue)
                    .Select(i => i.PaymentMethodId.Value)
                    .ToList();
                foreach (var paymentMethod in PaymentMethods)
                {
                    if (paymentMethod.PaymentType == PaymentType.creditCard && DocumentPayments.Count(i => i.PaymentMethodId == paymentMethod.Id && i.PaymentTerminalStatus.NotIn(PaymentTerminalStatusEnum.Success, PaymentTerminalStatusEnum.PreAuthorized)) == 0)
                    {
                        methods.Add(paymentMethod);
                    }
                    else
                    {
                        if (includePaymentMethodUsedInEditedPayment && EditedPayment?.PaymentMethodId != null)
                        {
                            if (paymentMethod.Id == EditedPayment.PaymentMethodId.Value)
                            {
                                methods.Add(paymentMethod);
                                continue;
                            }
                        }

                        if (paymentMethod.Id.NotIn(usedPaymentMethods))
                        {
                            methods.Add(paymentMethod);
                        }
                    }
                }
            }

            return methods;
        }

        protected override void OnKeyboardInputChanged(AcceptedHardwareKeyboardCharactersEnum input)
        {
            base.OnKeyboardInputChanged(input);

            // Delete with no open form targets the last row, and EditedPayment is then that grid
            // row itself, not a copy. The last remaining row is never deleted, since the
            // can-execute check requires two rows. Insert and Add create a new payment only when a
            // method is available.
            switch (input)
            {
                case AcceptedHardwareKeyboardCharactersEnum.Delete:
                    if (EditedPayment == null)
                    {
                        EditedPayment = DocumentPayments.LastOrDefault();
                    }

                    if (CanExecuteDeletePaymentCommand(EditedPayment))
                    {
                        ExecuteDeletePaymentCommand(EditedPayment);
                    }
                    break;
                case AcceptedHardwareKeyboardCharactersEnum.Insert:
                case AcceptedHardwareKeyboardCharactersEnum.Add:
                    if (CanExecuteAddNewPaymentCommand())
                    {
                        ExecuteAddNewPaymentCommand();
                    }
                    break;
            }
        }

        /// <summary>
        /// A navigation flagged as following a save is always allowed. For a document already in
        /// the database, manual terminal payments block leaving. Otherwise the document is deleted,
        /// and leaving is allowed only when the delete actually removed it.
        /// </summary>
        public override async Task<bool> CanNavigateAsync(INavigationParameters parameters)
        {
            if (!await base.CanNavigateAsync(parameters))
            {
                return false;
            }

            // Document has been saved, just navigating
            if (parameters?.ContainsKey("AllowNavigationAfterDocumentSave") ?? false)
            {
                return true;
            }

            if (IsDocumentInDb)
            {
                if (DocumentPayments.Any(i => i.IsManualPaymentTerminalFinishActive))
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Notification, Resources.Strings.PaymentCancelBlockedByTerminal, Resources.Strings.Ok, null);
                    return false;
                }

                var result = await DeleteDocument();
                if (!result.Success && result.ShowError)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, result.ErrorMessage, Resources.Strings.Ok, null);
                }
            }

            return !IsDocumentInDb;
        }

        /// <summary>
        /// Detaches both handlers, so the page's copy and collection stop writing into the document
        /// after it is destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (EditedPayment != null)
            {
                EditedPayment.PropertyChanged -= OnEditedPaymentPropertyChanged;
            }

            if (DocumentPayments != null)
            {
                DocumentPayments.CollectionChanged -= OnDocumentPaymentsCollectionChanged;
            }
        }
    }
}
