/*
 * Arrow picker renderer that also colours the picker text with the app resource
 * "BackGroundGreyColor". While the control is disabled it makes the native background fully
 * transparent, and it makes the background opaque again when the control is enabled. The enabled
 * check runs once when the element is attached and again on every IsEnabled change.
 */
using System.ComponentModel;

using Android.Content;
using ralsaLio.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Widget.TextView;

namespace ralsaLio.Droid.Controls
{
    public class BindablePickerWhiteRenderer : BindablePickerWithArrowRenderer
    {
        public BindablePickerWhiteRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> args)
        {
            base.OnElementChanged(args);

            if (Control != null)
            {
                // The cast throws if the resource key is missing or its value is not a Color.
                var color = (Color)Application.Current.Resources["BackGroundGreyColor"];
                Control.SetTextColor(color.ToAndroid());
                // To remove underline from entry
                if (!Control.Enabled)
                {
                    DisablePicker();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "IsEnabled")
            {
                if (Control == null)
                {
                    return;
                }

                if (Control.Enabled)
                {
                    EnablePicker();
                }
                else
                {
                    DisablePicker();
                }
            }
        }

        private void EnablePicker()
        {
            // An alpha of 255 draws the background fully opaque, including any arrow drawable the
            // base renderer set.
            Control.Background.Alpha = 255;
        }

        private void DisablePicker()
        {
            // An alpha of 0 keeps the background drawable in place but invisible, so enabling
            // restores it without rebuilding it.
            Control.Background.Alpha = 0;
        }
    }
}
