/*
 * Code-behind for XAML markup compiled at build time; the constructor only loads that markup.
 */
namespace ralsaLio.Views.DocumentDetails.IssueSlipDetail.Tabs
{
    using ralsaLio.Models.Documents.IssueSlip;
    using global::Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSlipItemsPage
    {
        public IssueSlipItemsPage()
        {
            // Must run first in the constructor, because XAML-named elements stay unassigned until
            // this call builds them.
            this.InitializeComponent();
        }
    }
}
