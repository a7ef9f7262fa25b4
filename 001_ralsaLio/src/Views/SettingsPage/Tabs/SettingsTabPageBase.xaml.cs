/*
 * Base page for settings tabs that turns changes of the bindable SettingsInvalidValue into a
 * virtual callback, so each tab can react to a validation failure. Changes to None are ignored.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.SettingsPage.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsTabPageBase : ContentPage
	{
        public SettingsInvalidValue SettingsInvalidValue
        {
            get => (SettingsInvalidValue)GetValue(SettingsInvalidValueProperty);
            set => SetValue(SettingsInvalidValueProperty, value);
        }

        public static readonly BindableProperty SettingsInvalidValueProperty =
            BindableProperty.Create(nameof(SettingsInvalidValue), typeof(SettingsInvalidValue), typeof(SettingsPage),
                SettingsInvalidValue.None, BindingMode.OneWay,
                propertyChanged: OnSettingsInvalidValuePropertyChanged);

        private static void OnSettingsInvalidValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var settingsInvalidValue = (SettingsInvalidValue)newvalue;
            // None means no error, so it is not forwarded. Setting the value back to None lets the
            // same error fire again later, because Xamarin.Forms raises propertyChanged only when
            // the value differs.
            if (settingsInvalidValue == SettingsInvalidValue.None)
            {
                return;
            }

            var control = (SettingsTabPageBase)bindable;
            control.OnSettingsInvalidValueChanged(settingsInvalidValue);
        }

        public SettingsTabPageBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Empty by default. The security tab overrides it to move focus or clear its fields.
		/// </summary>
		protected virtual void OnSettingsInvalidValueChanged(SettingsInvalidValue settingsInvalidValue)
        {
            
        }
    }
}
