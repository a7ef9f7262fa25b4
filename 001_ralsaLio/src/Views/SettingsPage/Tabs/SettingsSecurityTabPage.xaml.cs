/*
 * Moves focus on the security tab in response to validation results that the base class forwards
 * from its SettingsInvalidValue bindable property.
 */
using System.Diagnostics.CodeAnalysis;
using ralsaLio.Constants;
using ralsaLio.Resources;
using ralsaLio.ViewModels.SettingsPage.Tabs;
using ralsaLio.Models;
using ralsaLio.Controls;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsSecurityTabPage : SettingsTabPageBase
    {
		public SettingsSecurityTabPage()
		{
			InitializeComponent();
		}

		protected override void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
		{
			base.OnSettingsInvalidValueChanged(settingsInvalidValue);
			
			// A mismatch focuses the confirmation field and an empty PIN focuses the PIN field. A
			// reset clears both fields first, so both must be re-entered.
			if (settingsInvalidValue == SettingsInvalidValue.PinMatch)
			{
				ConfirmPin.Focus();
			}
			else if (settingsInvalidValue == SettingsInvalidValue.PinNullOrEmpty)
			{
				PinEntry.Focus();
			}
			else if (settingsInvalidValue == SettingsInvalidValue.PinReset)
			{
				PinEntry.Text = string.Empty;
				ConfirmPin.Text = string.Empty;

				PinEntry.Focus();
			}
		}
	}
}
