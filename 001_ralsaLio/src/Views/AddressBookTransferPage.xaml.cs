/*
 * Transfer variant of the address book page, taking its layout from compiled XAML and its logic
 * from AddressBookBasePage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.ViewModels;
using Velsara;
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class AddressBookTransferPage : AddressBookBasePage
    {
        public AddressBookTransferPage()
        {
            // Loads the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
