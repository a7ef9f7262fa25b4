/*
 * Effect that sets a Label's native text size in dip units, which ignore the user's font scale
 * setting, and switches back to sp units on detach.
 */
using Android.Util;
using ralsaLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    public class NotScaledFontSizeEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            SetDipFontSize();
        }

        protected override void OnDetached()
        {
            if (Control is Android.Widget.TextView text && Element is Label label)
            {
                try
                {
                    // Sp multiplies by the font scale: a FontSize of 14 at scale 1.3 draws like
                    // 18.2 dip, whereas the dip setting draws 14.
                    text.SetTextSize(ComplexUnitType.Sp, (float)label.FontSize);
                }
                catch (System.ObjectDisposedException ex)
                {
                    ExceptionService.LogException(ex);
                }
            }
        }

        private void SetDipFontSize()
        {
            if (Control is Android.Widget.TextView text && Element is Label label)
            {
                try
                {
                    text.SetTextSize(ComplexUnitType.Dip, (float)label.FontSize);
                }
                catch (System.ObjectDisposedException ex)
                {
                    // Only disposal errors are caught and logged; the size is then left as it was.
                    ExceptionService.LogException(ex);
                }
            }
        }
    }
}
