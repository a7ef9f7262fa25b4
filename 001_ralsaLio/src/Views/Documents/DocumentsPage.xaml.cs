/*
 * Compiled-XAML tabbed page marked for navigation registration; when view models are associated,
 * it runs the base association and then calls SetCurrentPageSupportedViewModel.
 */
using ralsaLio.Controls;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Documents
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsPage : TabbedPageWithAutoTabAssociation
    {
        public DocumentsPage()
        {
            InitializeComponent();
        }

        protected override void AssociateViewModels()
        {
            base.AssociateViewModels();

            // Comes after the base call so the base association finishes before this step runs.
            SetCurrentPageSupportedViewModel();
        }
    }
}
