/*
 * Code-behind for a reports page whose XAML is compiled at build time and loaded by the
 * constructor.
 */
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Reports
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage
    {
        public ReportsPage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
