/*
 * Code-behind that takes its view model from the XAML binding context and lets that view model
 * scroll the page's business partner list to a chosen item.
 */
using ralsaLio.Models;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ralsaLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressBookBasePage {
        public AddressBookBaseViewModel ViewModel { get; set; }

        public AddressBookBasePage ()
        {
            InitializeComponent ();

            // The XAML must set an AddressBookBaseViewModel as binding context; otherwise
            // ViewModel stays null and the assignment below throws.
            var viewModel = (BindingContext as AddressBookBaseViewModel);
            if (viewModel != null) {
                ViewModel = viewModel;
            }

            // Calls from the view model to ScrollToAction reach the list view here.
            ViewModel.ScrollToAction = ScrollToAction;
        }

        private void ScrollToAction(BusinessPartnerSimple businessPartner)
        {
            BusinessPartnerListView.ScrollTo(businessPartner);
        }
    }
}
