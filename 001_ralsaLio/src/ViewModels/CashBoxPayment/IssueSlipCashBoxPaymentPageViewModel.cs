/*
 * Handles cash-box payment of an issue slip with a single payment method. The selected method gets
 * a lazy default on first read. Setting it writes the payment type, method ids and rounding onto
 * the slip unless the document is finished. SetDocument applies the current selection to an
 * incoming slip before base handling. Printing uses the user-chosen report type. If the secured
 * issue-slip setting turns off, the page switches to the other document page, and ConvertDocument
 * builds that Document through a conversion factory.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Factories.DocumentConversions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using System.Collections.Generic;
using System.Linq;
using AppCenterIssueSlipCreatedEventParams = ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent.AppCenterIssueSlipCreatedEventParams;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    public class IssueSlipCashBoxPaymentPageViewModel : CashBoxPaymentPageViewModelBase<IssueSlip, IssueSlipItem, IssueSlipRepository, AppCenterIssueSlipCreatedEventParams>
    {
        private PaymentMethod selectedPaymentMethod;
        private IssueSlipReportType selectedIssueSlipReportType;
        private IEnumerable<ComboListItem> issueSlipReportTypeList;

        public override bool AreSaleVoucherTypeDependentFieldsVisible => false;
        public override bool IsDepositOrWithdrawal => false;
        public override bool AreMultiplePaymentsSupported => false;
        public override bool IsRefundAmountVisible => false;
        public override bool CanAddBusinessPartner => true;
        /// <summary>
        /// Switching to the other document is offered only while the slip is not yet stored.
        /// </summary>
        public override bool IsChangeToOtherDocumentSupported => !IsDocumentInDb;
        protected override string OtherDocumentNavigationName => "SaleVoucherCashBoxPaymentPage";
        protected override string DocumentNameSecondGramaticalCase => Strings.IssueSlipWithSecondGramaticalCaseLowerCase;
        public override string Title => Strings.IssueSlip;
        public override string SaveButtonText => Strings.Save;
        protected override bool CanSendToMPh => true;
        public override bool IsPrintReportTypeVisible => IsAutomaticPrintAllowed;

        #region Properties

        public PaymentMethod SelectedPaymentMethod
        {
            get
            {
                // The default is picked once and cached; later reads return the field even if
                // settings change.
                if (selectedPaymentMethod == null)
                {
                    // With MPohoda sync the service supplies the default; otherwise the first
                    // entry of PaymentMethods is used, or null if there is none.
                    if (Settings.SyncType == SyncTypeEnum.MPohoda)
                    {
                        selectedPaymentMethod = Providers.ContainerProvider.Resolve<Services.PaymentMethodService>().GetOtherAgendasDefaultPaymentMethod();
                    }
                    else
                    {
                        selectedPaymentMethod = PaymentMethods?.FirstOrDefault();
                    }
                }

                return selectedPaymentMethod;
            }
            set
            {
                // Assignments are ignored while Document is null, so a selection made before a
                // document exists is not kept.
                if (Document == null || selectedPaymentMethod == value) { return; }
                selectedPaymentMethod = value;

                SetDocumentPaymentTypeProperties(Document, value);

                RaisePropertyChanged(nameof(SelectedPaymentMethod));
            }
        }

        private void SetDocumentPaymentTypeProperties(IssueSlip issueSlip, PaymentMethod paymentMethod)
        {
            // Fields of a finished document stay unchanged, although the setter still stores the
            // new selection and raises its notification.
            if (IsDocumentFinished) { return; }

            // A method whose Id is empty is treated as no method, so the slip's payment type,
            // method id and PhId are all cleared.
            if (paymentMethod != null && paymentMethod.Id.IsEmpty()) { paymentMethod = null; }

            issueSlip.PaymentType = paymentMethod?.PaymentType;
            issueSlip.PaymentMethodId = paymentMethod?.Id;
            issueSlip.PaymentMethodPhId = paymentMethod?.PhId;
            // Runs after the payment fields are written, and receives the same slip as both target
            // and argument.
            issueSlip.UpdateDocumentRoundingByPaymentMethod(issueSlip);
        }

        public IssueSlipReportType SelectedIssueSlipReportType
        {
            get => selectedIssueSlipReportType;
            set
            {
                if (selectedIssueSlipReportType == value) { return; }
                selectedIssueSlipReportType = value;

                RaisePropertyChanged(nameof(SelectedIssueSlipReportType));
            }
        }

        /// <summary>
        /// Built on first read and reused afterwards.
        /// </summary>
        public IEnumerable<ComboListItem> IssueSlipReportTypeList => issueSlipReportTypeList ?? (issueSlipReportTypeList = Lists.IssueSlipPrintInfoList());

        #endregion Properties

        public IssueSlipCashBoxPaymentPageViewModel(Prism.Navigation.INavigationService navigationService) : base(navigationService)
        {
        }

        protected override IPrintable GetPrintable()
        {
            // The report type the user selected decides the print layout.
            return new IssueSlipPrintContainer(Document, SelectedPrintCultureInfo, SelectedIssueSlipReportType);
        }

        protected override List<PaymentMethod> GetPaymentMethods()
        {
            List<PaymentMethod> paymentMethods = Providers.ContainerProvider.Resolve<Services.PaymentMethodService>().GetOrderedForIssueSlip();

            // The placeholder sets only Name; index 0 puts it first in the list.
            PaymentMethod notSelectedPaymentMethod = new PaymentMethod { Name = Strings.NotSelected };
            paymentMethods.Insert(0, notSelectedPaymentMethod);

            return paymentMethods;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(IsAutomaticPrintAllowed))
            {
                // IsPrintReportTypeVisible is derived from IsAutomaticPrintAllowed, so its change
                // is forwarded.
                RaisePropertyChanged(nameof(IsPrintReportTypeVisible));
            }
        }

        protected override void OnSettingsPropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnSettingsPropertyChanged(o, e);

            if (e.PropertyName == nameof(Settings.CanCreateIssueSlipSecured))
            {
                // Only a change to false forces the switch; a change to true does nothing here.
                if (!Settings.CanCreateIssueSlipSecured)
                {
                    ExecuteChangeToOtherDocument();
                }
            }
        }

        protected override void SetDocument(IssueSlip doc)
        {
            // Reading SelectedPaymentMethod may trigger its lazy default, and the incoming slip is
            // prepared before base.SetDocument sees it.
            SetDocumentPaymentTypeProperties(doc, SelectedPaymentMethod);

            base.SetDocument(doc);
        }

        protected override object ConvertDocument()
        {
            // The current slip is converted into a sale-voucher Document by the resolved factory,
            // and the result is returned as object.
            return Providers.ContainerProvider.Resolve<IDocumentConversionFactory<IssueSlip, IssueSlipItem, Document, DocumentItem>>().ConvertToOtherDocument(Document);
        }
    }
}
