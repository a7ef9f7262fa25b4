using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.ViewModels.SettingsPage.Tabs;

namespace ralsaLio.Views.SettingsPage.Tabs
{
    /// <summary>
    /// The company settings tab page when app is in single mode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsCompanyTabPage : SettingsTabPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsCompanyTabPage"/> class.
        /// </summary>
        public SettingsCompanyTabPage()
        {
            // Loads the XAML, which creates the labels and binds SettingsInvalidValue two-way to
            // the parent view model, so the invalid setting reaches the parent.
            InitializeComponent();
        }
    }
}
