/*
 * Records a cash-box deposit or withdrawal as a sale-voucher Document whose SaleVoucherType
 * switches between Deposit and Withdrawal. Initialization stops with an error dialog and a cancel
 * when no payment method suits deposits or withdrawals. Otherwise it runs base initialization,
 * then creates a Deposit document and copies its VAT calculation method. Two commands flip the
 * type, and document change notifications refresh IsDeposit and IsWithdrawal. Each saved payment
 * recomputes the document totals from all payments. Stored payments are filtered to cash and
 * foreign currency, EET status is forced to DoNotEnter, and conversion to another document throws.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using AppCenterSaleVoucherCreatedEventParams = ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent.AppCenterSaleVoucherCreatedEventParams;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    public class DepositOrWithdrawalCashBoxPaymentPageViewModel : MultiplePaymentsCashBoxPageViewModel<Document, DocumentItem, SaleVoucherRepository, AppCenterSaleVoucherCreatedEventParams>
    {
        public override bool AreSaleVoucherTypeDependentFieldsVisible => false;
        public override bool IsDepositOrWithdrawal => true;
        public override bool IsRefundAmountVisible => false;
        public override bool CanAddBusinessPartner => false;
        public override bool IsChangeToOtherDocumentSupported => false;
        protected override string OtherDocumentNavigationName => string.Empty;
        /// <summary>
        /// Follows IsDeposit, so before a document exists the deposit form is used.
        /// </summary>
        protected override string DocumentNameSecondGramaticalCase => IsDeposit ? Strings.DepositWithSecondGramaticalCaseLowerCase : Strings.WithdrawalWithSecondGramaticalCaseLowerCase;
        public override string Title => Strings.DepositsAndWithdrawalsTitle;
        public override string SaveButtonText => Strings.Save;

        /// <summary>
        /// True while Document is null, so the page reads as a deposit before initialization;
        /// IsWithdrawal is false in that case, so the two are never both true.
        /// </summary>
        public bool IsDeposit => Document == null || Document.SaleVoucherType == SaleVoucherType.Deposit;
        public bool IsWithdrawal => Document?.SaleVoucherType == SaleVoucherType.Withdrawal;

        /// <summary>
        /// A new list is built on every read; it is only used as the filter in
        /// RemovePaymentsIfNeeded.
        /// </summary>
        private List<PaymentType> DepositOrWithdrawalPaymentTypes =>
            new List<PaymentType>
            {
                PaymentType.cash,
                PaymentType.foreignCurrency
            };

        protected override bool CanSendToMPh => true;

        public DepositOrWithdrawalCashBoxPaymentPageViewModel(Prism.Navigation.INavigationService navigationService) : base(navigationService)
        {
        }

        protected override async Task ExecuteInitializeViewModel()
        {
            // Checked before base initialization so no document is created when no payment method
            // applies; the sequence is materialized only to count it.
            if (Providers.ContainerProvider.Resolve<Services.PaymentMethodService>().GetOrderedForDepositOrWithdrawal().ToList().Count == 0)
            {
                await DependencyService.Resolve<Services.IDialogService>().ShowDialogAsync(Strings.CannotCreateDocumentError, Strings.NoPaymentMethodForDepositOrWithdrawalError, Strings.Ok, null);
                ExecuteCancelCashBoxPayment();

                // Returning here skips base initialization and the document creation below.
                return;
            }

            await base.ExecuteInitializeViewModel();

            // A new document starts as Deposit, matching the null fallback of IsDeposit.
            Document = new Document(true, true)
            {
                SaleVoucherType = SaleVoucherType.Deposit,
            };

            // The calculation service is created for this document, so Document must be assigned
            // before this line.
            Document.VatCalculationMethod = DocumentCalculationServiceProvider.Instance.CreateDocumentCalculationService(Document).VatCalculationMethod;
        }

        protected override List<PaymentMethod> GetPaymentMethods()
        {
            return Providers.ContainerProvider.Resolve<Services.PaymentMethodService>().GetOrderedForDepositOrWithdrawal().ToList();
        }


        /// <summary>
        /// Created on first read and cached; ObservesProperty re-evaluates CanExecute whenever
        /// IsBusy changes, so type selection is disabled while busy.
        /// </summary>
        public Prism.Commands.DelegateCommand SelectDepositCommand => selectDepositCommand ?? (selectDepositCommand = new Prism.Commands.DelegateCommand(ExecuteSelectDeposit, CanExecuteSelectDeposit).ObservesProperty(() => IsBusy));
        private Prism.Commands.DelegateCommand selectDepositCommand;
        private bool CanExecuteSelectDeposit()
        {
            return !IsBusy;
        }
        private void ExecuteSelectDeposit()
        {
            // Refreshing IsDeposit and IsWithdrawal depends on this change reaching
            // OnDocumentPropertyChanged.
            Document.SaleVoucherType = SaleVoucherType.Deposit;
        }


        public Prism.Commands.DelegateCommand SelectWithdrawalCommand => selectWithdrawalCommand ?? (selectWithdrawalCommand = new Prism.Commands.DelegateCommand(ExecuteSelectWithdrawal, CanExecuteSelectWithdrawal).ObservesProperty(() => IsBusy));
        private Prism.Commands.DelegateCommand selectWithdrawalCommand;
        private bool CanExecuteSelectWithdrawal()
        {
            return !IsBusy;
        }
        private void ExecuteSelectWithdrawal()
        {
            Document.SaleVoucherType = SaleVoucherType.Withdrawal;
        }

        protected override List<DocumentPayment> GetDocumentPaymentsFromAppProps()
        {
            // No payments are taken from app properties for this page.
            return null;
        }

        protected override void SetDocumentPaymentsPaymentTerminalStatus()
        {
            foreach (GridDocumentPayment documentPayment in DocumentPayments)
            {
                // Every payment's terminal status is reset to the enum's default value.
                documentPayment.PaymentTerminalStatus = default(PaymentTerminalStatusEnum);
            }
        }

        protected override IPrintable GetPrintable()
        {
            return new SaleVoucherPrintContainer(Document, SelectedPrintCultureInfo);
        }

        protected override bool GetRefundAmountSaveConditionIfSupported()
        {
            // The refund amount never blocks saving here.
            return true;
        }

        protected override void RemovePaymentsIfNeeded(List<DocumentPayment> storedDocumentPayments)
        {
            base.RemovePaymentsIfNeeded(storedDocumentPayments);
            // Runs after the base filtering and mutates the passed list in place; for example, a
            // stored card payment is dropped because only cash and foreign currency remain.
            storedDocumentPayments.RemoveAll(x => x.PaymentType.NotIn(DepositOrWithdrawalPaymentTypes));
        }

        protected override async Task SavePayment(GridDocumentPayment payment, bool skipTerminalProcessing = false)
        {
            await base.SavePayment(payment, skipTerminalProcessing);

            // Recomputed from all grid payments after each save; for example, accepted amounts of
            // 500 and 300 give TotalPrice 800, and Price is set to the same 800.
            Document.TotalPrice = DocumentPayments.Sum(x => x.AcceptedAmountInCzk);
            Document.Price = Document.TotalPrice;
        }

        protected override void OnDocumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDocumentPropertyChanged(sender, e);

            // Only a SaleVoucherType change re-raises the two flags.
            if (e.PropertyName == nameof(Document.SaleVoucherType))
            {
                RaisePropertyChanged(nameof(IsDeposit));
                RaisePropertyChanged(nameof(IsWithdrawal));
            }
        }

        protected override void SetEetStatus()
        {
            Document.EetStatus = DocumentEetStatusEnum.DoNotEnter;
        }

        protected override object ConvertDocument()
        {
            // IsChangeToOtherDocumentSupported is false for this page; any call here throws
            // NotSupportedException.
            throw new NotSupportedException($"{nameof(DepositOrWithdrawalCashBoxPaymentPageViewModel)} is not supported!");
        }
    }
}
