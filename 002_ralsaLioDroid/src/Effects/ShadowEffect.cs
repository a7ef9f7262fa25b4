/*
 * Effect that sets the native view's elevation to 50 while attached and back to 0 on detach, on
 * Android 5.0 (Lollipop) and later.
 */
using ralsaLio.Services;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    public class ShadowEffect : PlatformEffect
    {
        private readonly int minimalApi;
        private readonly int currentApi;

        public ShadowEffect()
        {
            // Elevation exists from API 21 (Lollipop). Both levels are read once here and compared
            // on every attach and detach.
            minimalApi = (int)Android.OS.BuildVersionCodes.Lollipop;
            currentApi = (int)Android.OS.Build.VERSION.SdkInt;
        }

        protected override void OnAttached()
        {
            var control = Container ?? Control;

            if (currentApi >= minimalApi)
            {
                try
                {
                    // Container is preferred, so the elevation applies to the whole rendered
                    // element.
                    control.Elevation = 50;
                }
                catch (System.ObjectDisposedException ex)
                {
                    // A native view that is already disposed throws; the error is logged and the
                    // elevation is left unchanged.
                    ExceptionService.LogException(ex);
                }
            }
        }

        protected override void OnDetached()
        {
            var control = Container ?? Control;

            if (currentApi >= minimalApi)
            {
                try
                {
                    control.Elevation = 0;
                }
                catch (System.ObjectDisposedException ex)
                {
                    ExceptionService.LogException(ex);
                }
            }
        }
    }
}
