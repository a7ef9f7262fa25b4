/*
 * Sends the user to the terminal tab's field for an invalid hardware setting. A bindable flags
 * property is bound two-way to the same-named property of the binding context. When it changes,
 * the page switches to the terminal tab and focuses the entry matching the invalid flag. That tab
 * is found and cached in AssociateViewModels, which must run before the property can change to a
 * flagged value.
 */
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using ralsaLio.Views.Hardware.Tabs;
using Prism.Mvvm;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class HardwarePage : TabbedPageWithAutoTabAssociation
    {
        #region Bindable properties

        /// <summary>
        /// Defaults to None, so no tab switch or focus happens until a flag is set.
        /// </summary>
        public static readonly BindableProperty HardwareSettingsInvalidValueProperty = BindableProperty.Create(
            nameof(HardwareSettingsInvalidValue),
            typeof(HardwareSettingsInvalidValue),
            typeof(HardwarePage),
            HardwareSettingsInvalidValue.None,
            BindingMode.TwoWay,
            propertyChanged: OnHardwareSettingsInvalidValuePropertyChanged
        );

        public HardwareSettingsInvalidValue HardwareSettingsInvalidValue
        {
            get { return (HardwareSettingsInvalidValue)GetValue(HardwareSettingsInvalidValueProperty); }
            set { SetValue(HardwareSettingsInvalidValueProperty, value); }
        }

        #endregion

        private HardwareTerminalTabPage HardwareTerminalTabPage { get; set; }

        #region Constructors

        public HardwarePage()
        {
            InitializeComponent();

            // Binds the property to the same-named property of the BindingContext (the view
            // model), so the view model raises flags and receives changes back through the two-way
            // mode.
            this.SetBinding(HardwareSettingsInvalidValueProperty, nameof(HardwareSettingsInvalidValue));
        }

        #endregion

        #region TabBasedPage

        protected override void AssociateViewModels()
        {
            // Associate parent tabbed page with View model first
            base.AssociateViewModels();

            // Then keep a reference to the terminal tab page.
            HardwareTerminalTabPage = (HardwareTerminalTabPage)this.Children.FirstOrDefault(x => x.GetType() == typeof(HardwareTerminalTabPage));
        }

        #endregion

        private static void OnHardwareSettingsInvalidValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            HardwarePage page = (HardwarePage)bindable;
            HardwareSettingsInvalidValue invalidValue = (HardwareSettingsInvalidValue)newvalue;

            // Return to tab contains inacurate value
            if ((invalidValue & HardwareSettingsInvalidValue.TerminalErcId) == HardwareSettingsInvalidValue.TerminalErcId)
            {
                page.CurrentPage = page.HardwareTerminalTabPage;
                page.HardwareTerminalTabPage.TerminalErcIdEntry.Focus();
            }
            else if ((invalidValue & HardwareSettingsInvalidValue.TerminalIp) == HardwareSettingsInvalidValue.TerminalIp)
            {
                page.CurrentPage = page.HardwareTerminalTabPage;
                page.HardwareTerminalTabPage.TerminalIpEntry.Focus();
            }
            else if ((invalidValue & HardwareSettingsInvalidValue.TerminalPort) == HardwareSettingsInvalidValue.TerminalPort)
            {
                page.CurrentPage = page.HardwareTerminalTabPage;
                page.HardwareTerminalTabPage.TerminalPortEntry.Focus();
            }
        }
    }
}
