/*
 * A Xamarin.Forms content page whose only behavior is loading its XAML layout.
 */
using Xamarin.Forms;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    public partial class DocumentDetailHeaderPage : ContentPage
    {
        public DocumentDetailHeaderPage()
        {
            InitializeComponent();
        }
    }
}
