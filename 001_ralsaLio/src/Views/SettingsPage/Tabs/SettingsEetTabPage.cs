/*
 * Hosts the EET settings tab and, when an invalid setting is reported, focuses the entry holding
 * the bad value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Constants;

namespace ralsaLio.Views.SettingsPage.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsEetTabPage : SettingsTabPageBase
	{
		public SettingsEetTabPage()
		{
			InitializeComponent();
		}

		protected override void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
		{
			base.OnSettingsInvalidValueChanged(settingsInvalidValue);

			// Invalid values that match none of these three branches leave focus unchanged, and
			// the base handler has already run for every value.
			if(settingsInvalidValue == SettingsInvalidValue.EetBusinessPremisesId)
			{
				this.EetBusinessPremisesIdEntry.Focus();
			}
			else if(settingsInvalidValue == SettingsInvalidValue.EetCashRegisterId)
			{
				this.CashRegisterIdEntry.Focus();
			}
			else if(settingsInvalidValue == SettingsInvalidValue.EetTimeout)
			{
				this.EetTimeoutEntry.Focus();
			}
		}
	}
}
