/*
 * Page marked with IocRegisterNavigation that reuses the multiple-payments form and adds its own
 * XAML settings.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.CashBoxPayment {
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepositOrWithdrawalCashBoxPaymentPage : MultiplePaymentsCashBoxPaymentPageBase {
        public DepositOrWithdrawalCashBoxPaymentPage()
            : base() {
            InitializeComponent();
        }
    }
}
