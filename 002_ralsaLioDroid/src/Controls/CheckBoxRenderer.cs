/*
 * Renders the app's CheckBox as an AppCompatCheckBox and keeps the checked state in sync both
 * ways. Native taps write IsChecked on the element, and element changes write Checked on the
 * native box.
 */
using System.ComponentModel;
using Android.Content;
using AndroidX.AppCompat.Widget;
using ralsaLio.Controls;
using ralsaLio.Droid.Controls;
using Xamarin.Forms.Platform.Android.AppCompat;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<ralsaLio.Controls.CheckBox>;
using View = Android.Widget.CompoundButton;

namespace ralsaLio.Droid.Controls
{
    public class CheckBoxRenderer : ViewRenderer<CheckBox, AppCompatCheckBox>
    {
        public CheckBoxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // The native box is created only once; later element swaps reuse it and only copy the
            // new IsChecked value.
            if (Control == null)
            {
                var checkbox = new AppCompatCheckBox(Context);
                checkbox.CheckedChange += OnCheckboxCheckedChange;
                SetNativeControl(checkbox);
            }

            Control.Checked = e.NewElement.IsChecked;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CheckBox.IsCheckedProperty.PropertyName)
            {
                // Android raises CheckedChange only when the value actually changes, so the value
                // echoed back through OnCheckboxCheckedChange settles instead of looping.
                Control.Checked = Element.IsChecked;
            }
        }

        void OnCheckboxCheckedChange(object sender, View.CheckedChangeEventArgs e)
        {
            Element.IsChecked = e.IsChecked;
        }
    }
}
