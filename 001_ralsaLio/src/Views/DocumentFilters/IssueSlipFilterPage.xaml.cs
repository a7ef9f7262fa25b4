/*
 * Issue slip filter page that keeps the base date, price and sync status filters unchanged.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentFilters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class IssueSlipFilterPage : DocumentFilterPageBase
    {
        public IssueSlipFilterPage()
        {
            InitializeComponent();
        }
    }
}
