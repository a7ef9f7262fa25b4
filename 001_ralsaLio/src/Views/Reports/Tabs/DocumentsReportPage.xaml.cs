/*
 * Backs a Xamarin.Forms page whose content is declared in XAML compiled at build time.
 */
using ralsaLio.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Reports.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsReportPage : ContentPage
    {
        public DocumentsReportPage()
        {
            // Builds the controls declared in XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
