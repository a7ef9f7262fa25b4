/*
 * Address book page whose layout comes from compiled XAML and whose shared behaviour comes from
 * AddressBookBasePage.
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
    public partial class AddressBookPage : AddressBookBasePage
    {
        public AddressBookPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
	}
}
