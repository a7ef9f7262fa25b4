/*
 * Code-behind for a page derived from GridPageBase, with its XAML compiled at build time.
 */
using ralsaLio.Utils.Attributes;
using ralsaLio.Views.BaseViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Documents.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class IssueSlipListPage : GridPageBase
    {
        public IssueSlipListPage()
        {
            // Loads the page's XAML layout; elements named in the markup stay null until this
            // call.
            InitializeComponent();
        }
    }
}
