/*
 * Switches a Xamarin.Forms AppCompat activity between two status-bar modes by rewriting its
 * private _statusBarHeight field through reflection. SetStatusBarResize saves a non-zero height in
 * BarHeight and sets the field to zero. SetStatusBarPan writes the saved height back, or 0 if
 * nothing was saved, so resize should run first. Both act only on API 21 or higher with a non-null
 * activity, and both paint the status bar blue.
 */
using Android.OS;
using Android.Views;
using ralsaLio.Constants;
using System.Reflection;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Utils
{
    public static class WindowHelper
    {
        private static int? BarHeight { get; set; }

        /// <summary>
        /// Nastaví status bar resize window
        /// </summary>
        public static void SetStatusBarResize(FormsAppCompatActivity activity)
        {
            if ((int)Build.VERSION.SdkInt >= 21 && activity != null)
            {
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;

                // If the private field cannot be found by name, the padding is left alone and only
                // visibility and colour change.
                var _statusBarHeight = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.Instance | BindingFlags.NonPublic);

                if (_statusBarHeight != null) //Odebrání mezery Statu barem
                {
                    // A zero reading is not stored, so a second resize keeps the first real height
                    // for a later pan.
                    var currentHeight = _statusBarHeight.GetValue(activity) as int?;
                    if (currentHeight != 0)
                        BarHeight = currentHeight;
                    _statusBarHeight.SetValue(activity, 0);
                }

                activity.Window.SetStatusBarColor(UIConstants.BlueColor.ToAndroid());
            }
        }

        /// <summary>
        /// Nastaví status bar pan window
        /// </summary>
        public static void SetStatusBarPan(FormsAppCompatActivity activity)
        {
            if ((int)Build.VERSION.SdkInt >= 21 && activity != null)
            {
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;

                var _statusBarHeight = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.Instance | BindingFlags.NonPublic);

                if (_statusBarHeight != null) //Přidání mezery Statu barem
                {
                    _statusBarHeight.SetValue(activity,BarHeight??0);
                }

                activity.Window.SetStatusBarColor(UIConstants.BlueColor.ToAndroid());
            }
        }
    }
}
