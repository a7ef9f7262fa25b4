/*
 * Code-behind for a XAML-compiled content page whose constructor only builds the page from its
 * markup.
 */
using ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.IssueSlipDetail.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSlipVatPage : ContentPage
    {
        public IssueSlipVatPage()
        {
            // Builds the markup's elements, so it must run before code touches them.
            InitializeComponent();
        }
    }
}
