/*
 * Header tab of the issue slip detail view, with its layout from compiled XAML. The parent page
 * creates it and sets its BindingContext.
 */
using ralsaLio.Controls;
using ralsaLio.Resources;
using ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.IssueSlipDetail.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSlipHeaderPage : ContentPage
    {
        public IssueSlipHeaderPage()
        {
            InitializeComponent();
        }
    }
}
