using Xamarin.Forms;

namespace ralsaLio.Views.CashBoxPayment {
	public abstract partial class CashBoxPaymentPageBase : ContentPage {
	}
}
