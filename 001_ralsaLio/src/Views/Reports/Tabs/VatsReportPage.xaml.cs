/*
 * Code-behind for a XAML view that Xamarin.Forms compiles at build time.
 */
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Reports.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VatsReportPage
    {
        public VatsReportPage()
        {
            // Builds the XAML-declared content; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
