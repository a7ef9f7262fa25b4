/*
 * Base for the sync settings tabs. Each appearance fills two empty content slots from the markup:
 * one with the subclass's control from GetSynchronizationSettingsControl, and one with a document
 * deleting control.
 */
using ralsaLio.Controls.SynchronizationSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public abstract partial class SettingsSynchronizationTabPage : SettingsTabPageBase
    {
        protected abstract SynchronizationSettingsControlBase GetSynchronizationSettingsControl();
		protected SettingsSynchronizationTabPage()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance. The null checks below keep the first-created controls, so
            // their state survives later appearances.
            SetSyncTypeSpecificSettings();
            SetDocumentDeletingSettings();
        }

        private void SetSyncTypeSpecificSettings()
        {
            if (SyncTypeSpecificSettings.Content != null)
            {
                return;
            }

            SyncTypeSpecificSettings.Content = GetSynchronizationSettingsControl();
        }

        protected virtual void SetDocumentDeletingSettings()
        {
            if (DocumentDeletingSettings.Content != null)
            {
                return;
            }

            DocumentDeletingSettings.Content = new DocumentDeletingSettingsControl();
        }
    }
}
