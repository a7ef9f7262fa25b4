/*
 * A settings form for server synchronization that, when a value is reported invalid, puts keyboard
 * focus on the entry holding that value so the user can correct it.
 */
using ralsaLio.Constants;
using ralsaLio.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.SynchronizationSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MserverSynchronizationSettingsControl : SynchronizationSettingsControlBase
    {
        public MserverSynchronizationSettingsControl()
        {
            // This builds the controls from the XAML and sets the named entry fields, so focusing
            // them before this runs would fail.
            InitializeComponent();
        }

        protected override void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
        {
            base.OnSettingsInvalidValueChanged(settingsInvalidValue);

            // Any value without a case here leaves focus unchanged.
            switch (settingsInvalidValue)
            {
                case SettingsInvalidValue.CashBoxName:
                    CashBoxNameEntry.Focus();
                    break;
                case SettingsInvalidValue.ServerAddress:
                    ServerAddressEntry.Focus();
                    break;
                case SettingsInvalidValue.ServerPort:
                    ServerPortEntry.Focus();
                    break;
                case SettingsInvalidValue.ServerUserName:
                    ServerUserNameEntry.Focus();
                    break;
            }
        }
    }
}
