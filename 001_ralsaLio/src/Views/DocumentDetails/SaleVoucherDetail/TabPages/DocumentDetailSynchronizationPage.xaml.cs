/*
 * Xamarin.Forms page with no logic of its own; all its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ralsaLio.Resources;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDetailSynchronizationPage : ContentPage
	{
		public DocumentDetailSynchronizationPage()
		{
			// Builds the XAML-declared controls; this must run before any named element is used.
			InitializeComponent();
		}
	}
}
