using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.CashBoxPayment {
	/// <summary>
	/// The payment form shared by all payment pages; the derived pages' XAML only add their own
	/// page settings.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class CashBoxPaymentPageBase : ContentPage {
		protected CashBoxPaymentPageBase() {
			InitializeComponent();
		}
	}
}
