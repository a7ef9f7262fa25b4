/*
 * Supplies the Mph synchronization control to the shared sync tab, which inserts it into its
 * content area on first appearance.
 */
using ralsaLio.Controls.SynchronizationSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MphSettingsSynchronizationTabPage : SettingsSynchronizationTabPage
    {
		public MphSettingsSynchronizationTabPage()
		{
			InitializeComponent();
        }

        protected override SynchronizationSettingsControlBase GetSynchronizationSettingsControl()
        {
            return new MphSynchronizationSettingsControl();
        }

        /// <summary>
        /// Empty, so this tab gets no document deleting control.
        /// </summary>
        protected override void SetDocumentDeletingSettings()
        {
        }
    }
}
