/*
 * Supplies the Mserver synchronization control to the shared sync tab. The base creates it through
 * this override on first appearance and also adds its default document deleting control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MserverSettingsSynchronizationTabPage : SettingsSynchronizationTabPage
    {
		public MserverSettingsSynchronizationTabPage()
		{
			InitializeComponent();
		}

        protected override Controls.SynchronizationSettings.SynchronizationSettingsControlBase GetSynchronizationSettingsControl()
        {
            return new Controls.SynchronizationSettings.MserverSynchronizationSettingsControl();
        }
    }
}
