/*
 * A Xamarin.Forms content page with no logic of its own; its layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDetailVatPage : ContentPage
	{
		public DocumentDetailVatPage()
		{
			// Builds the controls declared in the page's compiled XAML.
			InitializeComponent();
		}
	}
}
