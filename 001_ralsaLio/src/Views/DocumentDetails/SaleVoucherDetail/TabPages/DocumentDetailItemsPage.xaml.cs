/*
 * Code-behind for a Xamarin.Forms page that adds no logic beyond building its XAML-declared
 * layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailItemsPage : ContentPage
    {
        public DocumentDetailItemsPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
