/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.SaleVoucherDetail.TabPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailPaymentsPage : ContentPage
    {
        public DocumentDetailPaymentsPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
