/*
 * Supplies the package synchronization control to the shared sync tab. The base calls this
 * override on first appearance and also keeps its own document deleting control.
 */
using ralsaLio.Controls.SynchronizationSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PackageSettingsSynchronizationTabPage : SettingsSynchronizationTabPage
    {
		public PackageSettingsSynchronizationTabPage()
		{
			InitializeComponent();
		}

        protected override SynchronizationSettingsControlBase GetSynchronizationSettingsControl()
        {
            return new PackageSynchronizationSettingsControl();
        }
    }
}
