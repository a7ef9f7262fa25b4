/*
 * Defines a view with a bindable checked state and a disabled flag; on iOS the flag is a private
 * field with its own change notice, elsewhere it inverts IsEnabled.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class CheckBox : View
    {
        /// <summary>
        /// Defaults to false, and bindings created without a mode flow one way, from source to this
        /// control.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
               BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, BindingMode.OneWay);

        private bool isDisabled;

        public bool IsChecked
        {
            set
            {
                SetValue(IsCheckedProperty, value);
            }
            get => (bool)GetValue(IsCheckedProperty);
        }

        public bool IsDisabled
        {
            set
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    // Returns early on an unchanged value, so no redundant IsDisabled change is
                    // raised.
                    if (this.isDisabled == value)
                        return;

                    this.isDisabled = value;
                    OnPropertyChanged(nameof(IsDisabled));
                    return;
                }

                // On other platforms, setting IsDisabled true sets IsEnabled false, and the getter
                // inverts it back.
                IsEnabled = !value;
            }
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return this.isDisabled;

                return !IsEnabled;
            }
        }
    }
}
