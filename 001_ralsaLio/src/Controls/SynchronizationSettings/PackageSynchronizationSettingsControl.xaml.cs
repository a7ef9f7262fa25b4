/*
 * Moves keyboard focus to whichever package password entry matches the invalid value reported
 * through the settings base control, so the user lands on the field to correct.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.SynchronizationSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackageSynchronizationSettingsControl : SynchronizationSettingsControlBase
    {
        public PackageSynchronizationSettingsControl()
        {
            InitializeComponent();
        }

        protected override void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
        {
            // Runs the inherited handling first; the focus changes below only add to it.
            base.OnSettingsInvalidValueChanged(settingsInvalidValue);
            // Any other invalid value leaves focus unchanged.
            if (settingsInvalidValue == SettingsInvalidValue.PackagePass)
            {
                PackagePasswordEntry.Focus();
            }
            else if (settingsInvalidValue == SettingsInvalidValue.PackagePassMatch)
            {
                ConfirmPackagePasswordEntry.Focus();
            }
        }
    }
}
