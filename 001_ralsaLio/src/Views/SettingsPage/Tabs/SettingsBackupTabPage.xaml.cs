/*
 * Backup settings tab that, when an invalid settings value is reported, moves keyboard focus to
 * the entry holding that value so the user can correct it.
 */
using System.Diagnostics.CodeAnalysis;
using ralsaLio.Constants;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.SettingsPage;
using ralsaLio.ViewModels.SettingsPage.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs
{
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsBackupTabPage : SettingsTabPageBase
    {
        public SettingsBackupTabPage()
        {
            InitializeComponent();
        }

        protected override void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
        {
            base.OnSettingsInvalidValueChanged(settingsInvalidValue);
            // Invalid values not matched below leave focus where it is.
            switch (settingsInvalidValue)
            {
                // The password entry is focused only while it is enabled; otherwise no entry gets
                // focus for this value.
                case SettingsInvalidValue.BackupPass when BackupPasswordEntry.IsEnabled:
                    BackupPasswordEntry.Focus();
                    break;
                // A mismatch between the two passwords focuses the confirmation entry rather than
                // the first password.
                case SettingsInvalidValue.BackupPassMatch:
                    ConfirmBackupPasswordEntry.Focus();
                    break;
                case SettingsInvalidValue.BackupToKeep:
                    BackupToKeepEntry.Focus();
                    break;
            }
        }
    }
}
