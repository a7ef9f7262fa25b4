/*
 * Drives the payment step of a sale voucher at the cash box: it totals the accepted payments,
 * derives the change due and keeps the document's EET status in line with the payments. After the
 * base class saves the document, it sends it to EET and can synchronise it online. AcceptedAmount
 * and RefundAmount are computed and raise nothing themselves, so property-change handlers form a
 * cascade. Payment or document changes raise AcceptedAmount, which raises RefundAmount, which
 * refreshes its text, its visibility and the finish command. Finishing is allowed only when the
 * accepted amount covers the total, and ConvertDocument hands the document over to the issue slip
 * payment page.
 */
using ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent;
using ralsaLio.Converters;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Helpers;
using ralsaLio.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using IDialogService = ralsaLio.Services.IDialogService;

namespace ralsaLio.ViewModels.CashBoxPaymentPageViewModels
{
    public class SaleVoucherCashBoxPaymentPageViewModel : MultiplePaymentsCashBoxPageViewModel<Document, DocumentItem, Repositories.Documents.SaleVoucherRepository, AppCenterSaleVoucherCreatedEventParams>
    {
        private DelegateCommand changeEetStateCommand;

        public override bool AreSaleVoucherTypeDependentFieldsVisible => true;

        public override bool IsDepositOrWithdrawal => false;

        public override bool CanAddBusinessPartner => true;

        /// <summary>
        /// Offered only when the setting allows issue slips, the document is not yet stored and no
        /// payment has gone through a terminal: every payment status must be NotSet or
        /// NotUsedForPayment. A null or empty payment list counts as no terminal use.
        /// </summary>
        public override bool IsChangeToOtherDocumentSupported
        {
            get
            {
                if (Settings.CanCreateIssueSlipSecured && !IsDocumentInDb)
                {
                    if (DocumentPayments != null)
                    {
                        return DocumentPayments.All(x => x.PaymentTerminalStatus.In(
                            PaymentTerminalStatusEnum.NotSet,
                            PaymentTerminalStatusEnum.NotUsedForPayment));
                    }

                    return true;
                }

                return false;
            }
        }

        protected override string OtherDocumentNavigationName => "IssueSlipCashBoxPaymentPage";

        protected override string DocumentNameSecondGramaticalCase => Resources.Strings.SaleVoucherWithSecondGramaticalCaseLowerCase;

        public override string Title => Resources.Strings.SaleVoucher;

        public override string SaveButtonText => Resources.Strings.Pay;

        public override bool IsRefundAmountVisible => RefundAmount != decimal.Zero;

        /// <summary>
        /// In single-payment mode only the payment being edited counts; otherwise all payments are
        /// summed. Zero when either the document or the payment list is null.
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
        /// Change due to the customer. For example, 500 accepted against a total of 420 gives 80.
        /// 400 accepted gives -20, which is still shown but makes IsAcceptedAmountInCzkValid false
        /// and blocks finishing.
        /// </summary>
        public decimal RefundAmount
        {
            get
            {
                if (Document == null)
                {
                    return decimal.Zero;
                }

                return AcceptedAmount - Document.TotalPrice;
            }
        }

        public string RefundAmountText => RefundAmount.ToString("N");

        protected virtual bool IsAcceptedAmountInCzkValid => RefundAmount >= decimal.Zero;

        public string IsSendToEetIcon => Document?.EetStatus == DocumentEetStatusEnum.Waiting ?
                Constants.ImageConstants.EetOn :
                Constants.ImageConstants.EetOff;

        /// <summary>
        /// Online sync is allowed only when the EET status is Success, SuccessWithWarning,
        /// DoNotSend or DoNotEnter.
        /// </summary>
        protected override bool CanSendToMPh =>
            Document.EetStatus.In(DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning,
            DocumentEetStatusEnum.DoNotSend, DocumentEetStatusEnum.DoNotEnter);

        /// <summary>
        /// Created on first use by GetEetClient and reused afterwards.
        /// </summary>
        protected RalsaLioEetClient EetClient { get; set; }

        public SaleVoucherCashBoxPaymentPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override List<PaymentMethod> GetPaymentMethods()
        {
            return Providers.ContainerProvider.Resolve<Services.PaymentMethodService>()
                .GetOrderedForSaleVoucher(true, Constants.DeletedRecord.Without).ToList();
        }

        /// <summary>
        /// Built once. Its CanExecute reads ChangeEetSecured and IsBusy, which
        /// OnSettingsPropertyChanged and CustomIsBusySetter re-raise.
        /// </summary>
        public DelegateCommand ChangeEetStateCommand => changeEetStateCommand ?? (changeEetStateCommand = new DelegateCommand(
                                                            ExecuteChangeEetState, CanExecuteChangeEetState));

        private bool CanExecuteChangeEetState()
        {
            return Settings.ChangeEetSecured && !IsBusy;
        }

        /// <summary>
        /// Toggling works only when the payments currently qualify for EET, that is, the valid
        /// status is Waiting. It then flips between Waiting and DoNotEnter and stores the choice in
        /// app properties; otherwise the command does nothing.
        /// </summary>
        private void ExecuteChangeEetState()
        {
            var currentValidEetFlag = RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now,
                DocumentPayments, PaymentMethods);
            if (currentValidEetFlag == DocumentEetStatusEnum.Waiting)
            {
                Document.EetStatus = Document.EetStatus == DocumentEetStatusEnum.Waiting ?
                    DocumentEetStatusEnum.DoNotEnter : DocumentEetStatusEnum.Waiting;

                Utils.DocumentAppPropertiesContainer.SaveEetStatusToAppProperty(Document.EetStatus);
            }
        }

        /// <summary>
        /// SetEetStatus returns early while IsEetStatusChangeDisabled is true, so payment updates
        /// during the base finish cannot overwrite the chosen status. The handler wrapping the
        /// block carries the lambda that clears the flag again.
        /// </summary>
        protected override void ExecuteFinishDocumentCommand()
        {
            IsEetStatusChangeDisabled = true;
            using (new Utils.UsingBlockExecutionHandler(() => { IsEetStatusChangeDisabled = false; }))
            {
                base.ExecuteFinishDocumentCommand();
            }
        }

        protected override bool CanExecuteFinishDocumentCommand()
        {
            return base.CanExecuteFinishDocumentCommand() && IsAcceptedAmountInCzkValid;
        }

        /// <summary>
        /// Runs after the base processing. It returns false only when EET sending ended in Error or
        /// InvalidData and the user chose to open the document detail instead of continuing.
        /// </summary>
        protected override async Task<bool> AdditionalDocumentProcessing(Document newDocument)
        {
            await base.AdditionalDocumentProcessing(newDocument);

            await SendDocumentToEet(newDocument);
            return await CheckDocumentEetState();
        }

        /// <summary>
        /// Acts only when the shown document is Waiting for EET. Errors do not escape: they are
        /// kept in eetException, the document is still saved and synced, and the message appears as
        /// a notification at the end. BusyMessage is cleared in finally.
        /// </summary>
        private async Task SendDocumentToEet(Document newDocument)
        {
            if (Document.EetStatus == DocumentEetStatusEnum.Waiting)
            {
                BusyMessage = Resources.Strings.EetSending;
                try
                {
                    // Starts as an error result, so if creating the client or computing the
                    // properties throws, the IsOk check below skips registration.
                    var eetPropertyComputationResult = EetPropertyComputationResult.Error(null);
                    RalsaLioEetClient client = null;
                    Exception eetException = null;
                    try
                    {
                        client = await GetEetClient();
                        client.IsAutomaticSending = true;
                        eetPropertyComputationResult = client.ComputeEetProperties(newDocument, PaymentMethods);
                    }
                    catch (Velsara.Common.Exceptions.AppException e) when (e.ExceptionType == "EetCertificateAccessDenied")
                    {
                        // A denied certificate also goes through the client's own handling of the
                        // document before it is reported like any other failure.
                        RalsaLioEetClient.HandleEetCertificateAccessDenied(newDocument);
                        eetException = e;
                    }
                    catch (Exception e)
                    {
                        eetException = e;
                    }

                    if (eetException == null && eetPropertyComputationResult.IsOk)
                    {
                        try
                        {
                            // When the document's certificate differs from the current one the
                            // user must confirm. Answering No leaves the document unregistered and
                            // raises no error.
                            if (client.IsDocumentCertificateMatchedWithCurrentCertificate(Document))
                            {
                                await client.RegisterEet(eetPropertyComputationResult);
                            }
                            else
                            {
                                var result = await DependencyService.Get<IDialogService>()
                                    .ShowDialogAsync(Resources.Strings.EetConfirmSending,
                                    string.Format(Resources.Strings.EetConfirmCertificateChanged, Document.DocumentNumber),
                                    Resources.Strings.Yes, Resources.Strings.No);

                                if (result)
                                {
                                    await client.RegisterEet(eetPropertyComputationResult);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            eetException = e;
                        }
                    }

                    // Saved whether or not registration succeeded, so the status set during
                    // sending is stored; Document is replaced with the instance the repository
                    // returns.
                    Document = DocumentRepository.UpdateDocument(newDocument);
                    if (SyncDocumentWithMph)
                    {
                        var syncManager = Providers.ContainerProvider.Resolve<Api.Services.DocumentManagers.IDocumentMphSyncManager<Document, DocumentItem>>();
                        syncManager.Initialize(await Xml.SynchronizationHelper.GetSynchronizationInfoAsync());
                        var updateDocumentMphResult = await syncManager.UpdateDocumentMphOnlineAsync(Document);
                        // A failed sync shows a dialog only when the result asks for it; otherwise
                        // the failure passes without a message.
                        if (!updateDocumentMphResult.Success && updateDocumentMphResult.ShowError)
                        {
                            await DependencyService.Get<Services.IDialogService>()
                                .ShowDialogAsync(Resources.Strings.Error, string.Format(Resources.Strings.SyncDocumentWithMphFailed, updateDocumentMphResult.ErrorMessage),
                                Resources.Strings.Ok, null);
                        }
                    }

                    if (eetException != null)
                    {
                        var eetMessage = RalsaLioEetClient.GetEetMessage(eetException);
                        DependencyService.Get<Services.IDialogService>().ShowNotification(eetMessage);
                    }
                }
                finally
                {
                    BusyMessage = string.Empty;
                }
            }
        }

        /// <summary>
        /// Trace: status Success gives true. Status Error and the user picks Continue (dialog true)
        /// makes result false, giving true. Status Error and the user picks go to detail (dialog
        /// false) makes result true, giving false.
        /// </summary>
        private async Task<bool> CheckDocumentEetState()
        {
            var result = Document.EetStatus.In(DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData);

            if (result)
            {
                result = !await DocumentNotSendToEetAlert();
            }

            if (result)
            {
                return false;
            }

            return true;
        }

        private async Task<RalsaLioEetClient> GetEetClient()
        {
            return EetClient ?? (EetClient = await RalsaLioEetClient.Create());
        }

        /// <summary>
        /// The accept button is Continue. Declining first clears the document held by any existing
        /// cash box page view model, then opens the sale voucher detail on its EET tab.
        /// </summary>
        private async Task<bool> DocumentNotSendToEetAlert()
        {
            var dialogResult = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.EetErrorDialog, Resources.Strings.EetSendError,
                Resources.Strings.Continue.ToUpper(), Resources.Strings.EetSendGoToDocumentDetail.ToUpper());

            if (!dialogResult)
            {
                NavigationParameters parameters = new NavigationParameters
                {
                    { "documentId", Document.Id },
                    { "showDetailWithTabEet", true }
                };

                Utils.ViewModelHelpers.GetViewModelInstance<CashBoxPageViewModel>(false)?.UnsetDocument();
                await NavigationService.NavigateAsync(nameof(Pages.SaleVoucherDetailPage), parameters);
            }

            return dialogResult;
        }

        /// <summary>
        /// Stores the payments as JSON under DocumentPayments, in addition to what the base stores.
        /// </summary>
        protected override void SaveDocumentPaymentsToAppProps()
        {
            base.SaveDocumentPaymentsToAppProps();
            Constants.ApplicationProperty.SavePropertyValue(
                "DocumentPayments",
                Newtonsoft.Json.JsonConvert.SerializeObject(Document.Payments), true);
        }

        /// <summary>
        /// The EET toggle's CanExecute reads IsBusy, so it is re-evaluated on every change.
        /// </summary>
        protected override void CustomIsBusySetter(bool value)
        {
            base.CustomIsBusySetter(value);
            ChangeEetStateCommand.RaiseCanExecuteChanged();
        }

        protected override IPrintable GetPrintable()
        {
            return new Models.PrintContainers.Documents.SaleVoucherPrintContainer(Document, SelectedPrintCultureInfo);
        }

        protected override void OnSettingsPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            base.OnSettingsPropertyChanged(o, e);
            if (e.PropertyName == "ChangeEetSecured")
            {
                ChangeEetStateCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == "CanCreateIssueSlipSecured")
            {
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
        }

        /// <summary>
        /// The cascade runs DocumentPayments to AcceptedAmount, then AcceptedAmountText and
        /// RefundAmount, then IsRefundAmountVisible, RefundAmountText and FinishDocumentCommand. A
        /// payment change thus reaches the finish button in three steps.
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
                RaisePropertyChanged("AcceptedAmountText");
                RaisePropertyChanged(nameof(RefundAmount));
            }
        }

        /// <summary>
        /// In single-payment mode the edited payment's amount feeds AcceptedAmount. Its terminal
        /// status decides whether the change to an issue slip is offered.
        /// </summary>
        protected override void OnEditedPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnEditedPaymentPropertyChanged(sender, e);
            if (e.PropertyName == nameof(EditedPayment.AcceptedAmountInCzk))
            {
                RaisePropertyChanged(nameof(AcceptedAmount));
            }
            else if (e.PropertyName == nameof(EditedPayment.PaymentTerminalStatus))
            {
                RaisePropertyChanged(nameof(IsChangeToOtherDocumentSupported));
            }
        }

        /// <summary>
        /// After a document is assigned, the EET icon and both amounts are raised so bindings read
        /// them again.
        /// </summary>
        protected override void DoAfterDocumentSet()
        {
            base.DoAfterDocumentSet();

            RaisePropertyChanged(nameof(IsSendToEetIcon));
            RaisePropertyChanged(nameof(RefundAmount));
            RaisePropertyChanged(nameof(AcceptedAmount));
        }

        /// <summary>
        /// A new TotalPrice changes the refund directly; AcceptedAmount is raised as well.
        /// </summary>
        protected override void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentPropertyChanged(sender, e);

            if (e.PropertyName == nameof(Document.EetStatus))
            {
                RaisePropertyChanged(nameof(IsSendToEetIcon));
            }
            else if (e.PropertyName == nameof(Document.TotalPrice))
            {
                RaisePropertyChanged(nameof(RefundAmount));
                RaisePropertyChanged(nameof(AcceptedAmount));
            }
        }

        /// <summary>
        /// Raised before the base handler runs, so the amounts are refreshed first.
        /// </summary>
        protected override void OnDocumentPaymentsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AcceptedAmount));
            base.OnDocumentPaymentsCollectionChanged(sender, e);
        }

        /// <summary>
        /// Recomputes the EET status from the current time, the payments in scope and the payment
        /// methods. It is skipped while finishing, and in single-payment mode when no payment is
        /// being edited.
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

            var tempListOfDocumentPayment = SingleDocumentPaymentMode ? EditedPayment.ToEnumerable() : (IEnumerable<GridDocumentPayment>)DocumentPayments;
            var currentValidEetFlag = RalsaLioEetClient.GetValidEetStatus(DateTimeOffset.Now, tempListOfDocumentPayment, PaymentMethods);

            // If none of the paid amount falls under EET, the status is forced to DoNotEnter
            // whatever the time and payment check gave.
            if (RalsaLioEetClient.GetAmountIncludedToEet(tempListOfDocumentPayment,
                PaymentMethods, RefundAmount, Document.Items) == decimal.Zero)
            {
                currentValidEetFlag = DocumentEetStatusEnum.DoNotEnter;
            }

            // A notification appears only when the status changes and one side is Waiting. Leaving
            // Waiting uses the ZeroEetAmount text and entering it uses PositiveEetAmount, both
            // filled with the new status as rendered by EetStatusConverter. Other changes apply
            // without a message.
            if (currentValidEetFlag != Document.EetStatus)
            {
                string notificationContentTemplate = null;
                if (Document.EetStatus == DocumentEetStatusEnum.Waiting)
                {
                    notificationContentTemplate = Resources.Strings.ZeroEetAmount;
                }
                else if (currentValidEetFlag == DocumentEetStatusEnum.Waiting)
                {
                    notificationContentTemplate = Resources.Strings.PositiveEetAmount;
                }

                Document.EetStatus = currentValidEetFlag;

                if (!string.IsNullOrEmpty(notificationContentTemplate))
                {
                    var converter = new EetStatusConverter();
                    DependencyService.Get<ralsaLio.Services.IDialogService>().ShowNotification(
                        string.Format(notificationContentTemplate, converter.Convert(Document.EetStatus, null, null, null)));
                }
            }
        }

        /// <summary>
        /// Zero change counts as valid; any shortfall blocks saving.
        /// </summary>
        protected override bool GetRefundAmountSaveConditionIfSupported()
        {
            return RefundAmount >= decimal.Zero;
        }

        /// <summary>
        /// Builds the issue slip from the current sale voucher through the registered conversion
        /// factory.
        /// </summary>
        protected override object ConvertDocument()
        {
            return Providers.ContainerProvider.Resolve<Factories.DocumentConversions.IDocumentConversionFactory<Document, DocumentItem, IssueSlip, IssueSlipItem>>()
                .ConvertToOtherDocument(Document);
        }
    }
}
