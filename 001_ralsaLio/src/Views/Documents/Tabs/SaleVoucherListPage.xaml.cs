/*
 * Code-behind for a XAML-compiled page deriving from GridPageBase; its constructor only loads the
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using ralsaLio.Views.BaseViews;

namespace ralsaLio.Views.Documents.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class SaleVoucherListPage : GridPageBase
    {
        public SaleVoucherListPage()
        {
            // Builds the controls declared in the XAML, so they exist before the page is shown.
            InitializeComponent();
        }
    }
}
