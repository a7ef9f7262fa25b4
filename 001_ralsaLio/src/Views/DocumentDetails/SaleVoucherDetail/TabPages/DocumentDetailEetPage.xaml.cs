/*
 * Xamarin.Forms content page whose constructor builds its layout from the accompanying XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailEetPage : ContentPage
    {
        public DocumentDetailEetPage()
        {
            // Loads the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
