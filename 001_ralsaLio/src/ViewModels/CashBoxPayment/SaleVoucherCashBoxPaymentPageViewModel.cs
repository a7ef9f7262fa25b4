/*
 * Payment page view model for a sale voucher that totals accepted payments, derives the refund and
 * its validity, and decides whether and how the document goes to EET. Property changes cascade
 * through OnPropertyChanged and the document and payment handlers. AcceptedAmount feeds
 * RefundAmount, which in turn feeds the refund's visibility and text and the finish command's
 * enabled state. On finishing, base processing runs first. SendDocumentToEet then registers the
 * document, stores the updated record and optionally syncs it, and CheckDocumentEetState lets the
 * user leave for the detail page if EET failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Converters;
using ralsaLio.Eet;
using ralsaLio.Factories.DocumentConversions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Xml;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Exceptions;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    public class SaleVoucherCashBoxPaymentPageViewModel : MultiplePaymentsCashBoxPageViewModel<Document, DocumentItem, SaleVoucherRepository, AppCenterSaleVoucherCreatedEventParams>
    {
        private DelegateCommand changeEetStateCommand;

        #region BaseProperties

        public override bool AreSaleVoucherTypeDependentFieldsVisible => true;
        public override bool IsDepositOrWithdrawal => false;
        public override bool CanAddBusinessPartner => true;

        /// <summary>
        /// Switching to an issue slip requires the permission setting, a document not yet stored,
        /// and every payment either not sent to a terminal or successfully paid. With no payment
        /// list, the last check passes.
        /// </summary>
        public override bool IsChangeToOtherDocumentSupported =>
            Settings.CanCreateIssueSlipSecured && !IsDocumentInDb &&
            (DocumentPayments?.All(x => x.PaymentTerminalStatus.In(PaymentTerminalStatusEnum.DoNotSend,
                PaymentTerminalStatusEnum.Success)) ?? true);

        protected override string OtherDocumentNavigationName => "IssueSlipCashBoxPaymentPage";

        protected override string DocumentNameSecondGramaticalCase => Resources.Strings.SaleVoucherWithSecondGramaticalCaseLowerCase;
        
        public override string Title => Resources.Strings.SaleVoucher;

        public override string SaveButtonText => Resources.Strings.Pay;

        public override bool IsRefundAmountVisible => RefundAmount != decimal.Zero;

        /// <summary>
        /// In single-payment mode with a payment being edited, only that payment counts; otherwise
        /// all payments are summed. For example, payments of 500 and 300 give 800. A missing
        /// document or payment list gives 0.
        /// </summary>
        private decimal AcceptedAmount
        {
            get
            {
                decimal result = default;

                if (Document != null && DocumentPayments != null)
                {
                    if (SingleDocumentPaymentMode && EditedPayment != null)
                    {
                        result = EditedPayment.AcceptedAmountInCzk;
                    }
                    else
                    {
                        result = DocumentPayments.Sum(i => i.AcceptedAmountInCzk);
                    }
                }

                return result;
            }
        }

        public string AcceptedAmountText => AcceptedAmount.ToString("N");

        /// <summary>
        /// For example, 800 accepted against a total of 750 gives a refund of 50. A negative value
        /// means the customer paid less than the total.
        /// </summary>
        public decimal RefundAmount => Document != null ? AcceptedAmount - Document.TotalPrice : decimal.Zero;

        public string RefundAmountText => RefundAmount.ToString("N");

    /// <summary>
    /// Finishing is blocked while the refund is negative, that is, while the customer has paid less
    /// than the total.
    /// </summary>
    protected virtual bool IsAcceptedAmountInCzkValid => RefundAmount >= decimal.Zero;

        public string IsSendToEetIcon => Document?.EetStatus == DocumentEetStatusEnum.Waiting
            ? ImageConstants.EetOn
            : ImageConstants.EetOff;

        /// <summary>
        /// Sending to MPh is allowed only for these four EET statuses, so Waiting, Error and
        /// InvalidData block it.
        /// </summary>
        protected override bool CanSendToMPh => Document.EetStatus.In(DocumentEetStatusEnum.Success,
            DocumentEetStatusEnum.SuccessWithWarning, DocumentEetStatusEnum.DoNotSend, DocumentEetStatusEnum.DoNotEnter);

        /// <summary>
        /// Cached client, created on first use by GetEetClient and reused for later documents.
        /// </summary>
        protected RalsaLioEetClient EetClient { get; set; }

        #endregion
        
        public SaleVoucherCashBoxPaymentPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        #region BaseOverrides

        /// <summary>
        /// Payment methods offered on this page come from the service's sale-voucher ordering,
        /// copied into a new list on each call.
        /// </summary>
        protected override List<PaymentMethod> GetPaymentMethods()
        {
            var paymentMethodService = ContainerProvider.Resolve<PaymentMethodService>();

            return paymentMethodService.GetOrderedForSaleVoucher(true).ToList();
        }

        #endregion

        #region Commands

        public DelegateCommand ChangeEetStateCommand => changeEetStateCommand 
            ?? (changeEetStateCommand = new DelegateCommand(ExecuteChangeEetState, CanExecuteChangeEetState));

        /// <summary>
        /// Requires the change-EET permission and no running operation. CustomIsBusySetter and
        /// settings changes re-raise this check.
        /// </summary>
        private bool CanExecuteChangeEetState() => Settings.ChangeEetSecured && !IsBusy;

        /// <summary>
        /// Toggles only when the current payments would yield Waiting; otherwise the click does
        /// nothing. The new status is also saved as an app property.
        /// </summary>
        private async void ExecuteChangeEetState()
        {
            if (RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now, DocumentPayments, PaymentMethods) 
                == DocumentEetStatusEnum.Waiting)
            {
                Document.EetStatus = Document.EetStatus == DocumentEetStatusEnum.Waiting
                    ? DocumentEetStatusEnum.DoNotSend
                    : DocumentEetStatusEnum.Waiting;

                await ContainerProvider.Resolve<IDocumentAppPropertiesService>()
                    .SaveEetStatusToAppPropertyAsync(Document.EetStatus);
            }
        }
        
        #endregion

        #region BaseCommandOverrides

        /// <summary>
        /// Stops SetEetStatus from recalculating the status while the base finishing runs. The
        /// using block turns it back on when it exits, including on an exception.
        /// </summary>
        protected override void ExecuteFinishDocumentCommand()
        {
            IsEetStatusChangeDisabled = true;

            using (new UsingBlockExecutionHandler(() => IsEetStatusChangeDisabled = false))
            {
                base.ExecuteFinishDocumentCommand();
            }
        }

        protected override bool CanExecuteFinishDocumentCommand() 
            => base.CanExecuteFinishDocumentCommand() && IsAcceptedAmountInCzkValid;

        /// <summary>
        /// Sends to EET after the base processing, then returns whether the user chose to continue
        /// after an EET failure.
        /// </summary>
        protected override async Task<bool> AdditionalDocumentProcessing(Document newDocument)
        {
            await base.AdditionalDocumentProcessing(newDocument);

            await SendDocumentToEet(newDocument);

            return await CheckDocumentEetState();
        }

        #endregion

        #region Eet

        /// <summary>
        /// Runs only for Waiting documents. Errors from creating the client, computing properties
        /// or registering are kept rather than thrown, and are shown as a notification after the
        /// document is stored. The document is therefore stored, and synced when enabled, whatever
        /// the EET outcome.
        /// </summary>
        private async Task SendDocumentToEet(Document newDocument)
        {
            if (Document.EetStatus != DocumentEetStatusEnum.Waiting)
            {
                return;
            }

            BusyMessage = Resources.Strings.EetSending;

            try
            {
                // Starts as an error result, so a failure before computation leaves registration
                // skipped.
                var eetPropertyComputationResult = EetPropertyComputationResult.Error(null);
                RalsaLioEetClient client = null;
                Exception eetException = null;

                try
                {
                    client = await GetEetClient();
                    client.IsAutomaticSending = true;
                    eetPropertyComputationResult = client.ComputeEetProperties(newDocument, PaymentMethods);
                }
                catch (AppException ex) when (ex.ExceptionType == "EetCertificateAccessDenied")
                {
                    // Lets the client handle the document for a denied certificate before the
                    // error is kept for the notification.
                    RalsaLioEetClient.HandleEetCertificateAccessDenied(newDocument);
                    eetException = ex;
                }
                catch (Exception ex)
                {
                    eetException = ex;
                }

                if (eetException == null && eetPropertyComputationResult.IsOk)
                {
                    try
                    {
                        // A document whose certificate differs from the current one is registered
                        // only after the user confirms. Declining leaves it unregistered without
                        // recording an error.
                        if (client.IsDocumentCertificateMatchedWithCurrentCertificate(Document))
                        {
                            await client.RegisterEet(eetPropertyComputationResult);
                        }
                        else if (await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Resources.Strings.EetConfirmSending,
                            string.Format(Resources.Strings.EetConfirmCertificateChanged, Document.DocumentNumber),
                            Resources.Strings.Yes,
                            Resources.Strings.No))
                        {
                            await client.RegisterEet(eetPropertyComputationResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        eetException = ex;
                    }
                }

                // Document is replaced with the instance the repository returns, so the later
                // status check reads the updated record.
                Document = DocumentRepository.UpdateDocument(newDocument);

                if (SyncDocumentWithMph)
                {
                    var syncManager = ContainerProvider.Resolve<IDocumentMphSyncManager<Document, DocumentItem>>();

                    syncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                    var saveResult = await syncManager.UpdateDocumentMphOnlineAsync(Document);

                    // Sync failures are shown in a dialog only when the result asks for it.
                    if (!saveResult.Success && saveResult.ShowError)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Resources.Strings.Error,
                            string.Format(Resources.Strings.SyncDocumentWithMphFailed, saveResult.ErrorMessage),
                            Resources.Strings.Ok,
                            null);
                    }
                }

                if (eetException != null)
                {
                    var message = RalsaLioEetClient.GetEetMessage(eetException);

                    DependencyService.Get<IDialogService>().ShowNotification(message);
                }
            }
            finally
            {
                // Clears the busy text even if storing or syncing throws.
                BusyMessage = string.Empty;
            }
        }

        private async Task<bool> CheckDocumentEetState()
        {
            // Only Error and InvalidData prompt the user. Continue returns true; the other button
            // navigates to the detail page and returns false.
            if (Document.EetStatus.In(DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData)
                && !await DocumentNotSendToEetAlert())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the client on the first call and caches it in EetClient.
        /// </summary>
        private async Task<RalsaLioEetClient> GetEetClient()
            => EetClient ?? (EetClient = await RalsaLioEetClient.Create());

        private async Task<bool> DocumentNotSendToEetAlert()
        {
            var dialogResult = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                Resources.Strings.EetErrorDialog,
                Resources.Strings.EetSendError,
                Resources.Strings.Continue.ToUpper(),
                Resources.Strings.EetSendGoToDocumentDetail.ToUpper());

            if (!dialogResult)
            {
                // The detail page receives the document id and a flag to open its EET tab. The
                // cash box view model's document is unset first, if an instance exists.
                var parameters = new NavigationParameters
                {
                    { "documentId", Document.Id },
                    { "showDetailWithTabEet", true },
                    { "AllowNavigationAfterDocumentSave", null }
                };

                ViewModelHelpers.GetViewModelInstance<CashBoxPageViewModel>(false)?.UnsetDocument();

                await NavigationService.NavigateToAsync("SaleVoucherDetailPage", parameters, null, true);
            }

            return dialogResult;
        }

        #endregion

        #region BaseMethodOverrides

        protected override void SaveDocumentPaymentsToAppProps()
        {
            base.SaveDocumentPaymentsToAppProps();

            // Serializes Document.Payments, so Document must be set when this runs.
            ApplicationProperty.SavePropertyValue("DocumentPayments", JsonConvert.SerializeObject(Document.Payments), true);
        }

        /// <summary>
        /// Keeps the EET toggle's enabled state in step with IsBusy.
        /// </summary>
        protected override void CustomIsBusySetter(bool value)
        {
            base.CustomIsBusySetter(value);

            ChangeEetStateCommand.RaiseCanExecuteChanged();
        }

        protected override IPrintable GetPrintable() => new SaleVoucherPrintContainer(Document, SelectedPrintCultureInfo);

        protected override void OnSettingsPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            base.OnSettingsPropertyChanged(o, e);

            // Permission changes re-evaluate the EET toggle or the change-to-issue-slip option.
            if (e.PropertyName == nameof(Settings.ChangeEetSecured))
            {
                ChangeEetStateCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == nameof(Settings.CanCreateIssueSlipSecured))
            {
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
        }

        /// <summary>
        /// Each raised name re-enters this method, so one change ripples down the chain.
        /// DocumentPayments raises AcceptedAmount, which raises its text and RefundAmount.
        /// RefundAmount then updates the refund's visibility and text and the finish command.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(DocumentPayments))
            {
                RaisePropertyChanged(nameof(AcceptedAmount));
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
            else if (args.PropertyName == nameof(RefundAmount))
            {
                RaisePropertyChanged(nameof(IsRefundAmountVisible));
                RaisePropertyChanged(nameof(RefundAmountText));
                FinishDocumentCommand.RaiseCanExecuteChanged();
            }
            else if (args.PropertyName == nameof(AcceptedAmount))
            {
                RaisePropertyChanged(nameof(AcceptedAmountText));
                RaisePropertyChanged(nameof(RefundAmount));
            }
        }

        /// <summary>
        /// Edits to the payment being edited update the accepted total or the issue-slip option.
        /// Property names are matched as strings.
        /// </summary>
        protected override void OnEditedPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnEditedPaymentPropertyChanged(sender, e);

            if (e.PropertyName == "AcceptedAmountInCzk")
            {
                RaisePropertyChanged(nameof(AcceptedAmount));
            }
            else if (e.PropertyName == "PaymentTerminalStatus")
            {
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
        }

        /// <summary>
        /// A newly set document changes the EET icon and both amounts, so all three are raised.
        /// </summary>
        protected override void DoAfterDocumentSet()
        {
            base.DoAfterDocumentSet();

            RaisePropertyChanged(nameof(IsSendToEetIcon));
            RaisePropertyChanged(nameof(RefundAmount));
            RaisePropertyChanged(nameof(AcceptedAmount));
        }

        /// <summary>
        /// A change in the total alters the refund even though the payments stay the same.
        /// </summary>
        protected override void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentPropertyChanged(sender, e);

            if (e.PropertyName == "EetStatus")
            {
                RaisePropertyChanged(nameof(IsSendToEetIcon));
            }
            else if (e.PropertyName == "TotalPrice")
            {
                RaisePropertyChanged(nameof(RefundAmount));
                RaisePropertyChanged(nameof(AcceptedAmount));
            }
        }

        /// <summary>
        /// Adding or removing payments changes the accepted total, which is raised before the base
        /// handler runs.
        /// </summary>
        protected override void OnDocumentPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AcceptedAmount));

            base.OnDocumentPaymentsCollectionChanged(sender, e);
        }

        /// <summary>
        /// Recomputes the EET status from the relevant payments. It is skipped while finishing, and
        /// in single-payment mode when no payment is being edited.
        /// </summary>
        protected override void SetEetStatus()
        {
            if (IsEetStatusChangeDisabled)
            {
                return;
            }

            if (SingleDocumentPaymentMode && EditedPayment == null)
            {
                return;
            }

            IEnumerable<GridDocumentPayment> payments = SingleDocumentPaymentMode
                ? EditedPayment.ToEnumerable()
                : DocumentPayments;

            var eetStatus = RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now, payments, PaymentMethods);

            // If nothing counts toward EET, the status becomes DoNotEnter, whatever status the
            // payments gave.
            if (RalsaLioEetClient.GetAmountIncludedToEet(payments, PaymentMethods, RefundAmount, Document.Items) == decimal.Zero)
            {
                eetStatus = DocumentEetStatusEnum.DoNotEnter;
            }

            if (eetStatus == Document.EetStatus)
            {
                return;
            }

            // A notification appears only when leaving or entering Waiting; other transitions
            // change silently. For example, going from Waiting to DoNotEnter shows the zero-amount
            // message with the converted new status.
            string message = null;

            if (Document.EetStatus == DocumentEetStatusEnum.Waiting)
            {
                message = Resources.Strings.ZeroEetAmount;
            }
            else if (eetStatus == DocumentEetStatusEnum.Waiting)
            {
                message = Resources.Strings.PositiveEetAmount;
            }

            Document.EetStatus = eetStatus;

            if (!string.IsNullOrEmpty(message))
            {
                var converter = new EetStatusConverter();

                DependencyService.Get<IDialogService>().ShowNotification(
                    string.Format(message, converter.Convert(Document.EetStatus, null, null, null)));
            }
        }

        /// <summary>
        /// Uses the same rule as IsAcceptedAmountInCzkValid: saving requires that the customer has
        /// paid at least the total.
        /// </summary>
        protected override bool GetRefundAmountSaveConditionIfSupported() => RefundAmount >= decimal.Zero;

        /// <summary>
        /// Converts the current sale voucher into an issue slip through the registered conversion
        /// factory.
        /// </summary>
        protected override object ConvertDocument()
            => ContainerProvider.Resolve<IDocumentConversionFactory<Document, DocumentItem, IssueSlip, IssueSlipItem>>()
                .ConvertToOtherDocument(Document);

        #endregion
    }
}
