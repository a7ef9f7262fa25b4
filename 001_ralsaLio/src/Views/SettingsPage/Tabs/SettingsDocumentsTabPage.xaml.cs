/*
 * Code-behind for the documents settings tab, which builds its XAML controls and moves focus to
 * the sale voucher item text entry when that setting is reported invalid.
 */
using ralsaLio.ViewModels.SettingsPage.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsDocumentsTabPage : SettingsTabPageBase
    {
        public SettingsDocumentsTabPage()
        {
            InitializeComponent();
        }

        protected override void OnSettingsInvalidValueChanged(Constants.SettingsInvalidValue settingsInvalidValue)
        {
            base.OnSettingsInvalidValueChanged(settingsInvalidValue);

            // Other invalid values get only the base handling; this tab focuses just its own
            // field.
            if (settingsInvalidValue == Constants.SettingsInvalidValue.SaleVoucherItemText)
            {
                SaleVoucherItemTextEntry.Focus();
            }
        }
    }
}
