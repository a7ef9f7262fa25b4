/*
 * Page marked with IocRegisterNavigation that uses the single payment form of
 * CashBoxPaymentPageBase.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.CashBoxPayment {
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSlipCashBoxPaymentPage : CashBoxPaymentPageBase {
        public IssueSlipCashBoxPaymentPage() {
            InitializeComponent();
        }
    }
}
