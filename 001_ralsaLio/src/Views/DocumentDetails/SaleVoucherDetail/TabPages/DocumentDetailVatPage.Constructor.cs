/*
 * Constructor half of the sale voucher VAT tab, which only loads the compiled XAML layout.
 */
using ralsaLio.ViewModels.DocumentDetails.SaleVoucherDetail.TabPages;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDetailVatPage
    {
        public DocumentDetailVatPage ()
		{
			InitializeComponent ();
		}
	}
}
