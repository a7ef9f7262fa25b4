/*
 * A Xamarin.Forms page whose XAML is compiled at build time and which only loads that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.IssueSlipDetail.Tabs
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSlipSynchronizationPage : ContentPage
    {
        #region Constructors

        public IssueSlipSynchronizationPage() : base()
        {
            // Builds the XAML-declared controls; they are null until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
