/*
 * Label renderer that loads the element's FontFamily as a TrueType file from the app assets and
 * applies it to the native text view.
 */
using ralsaLio.Services;
using Xamarin.Forms;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label>;
using LabelRenderer = Xamarin.Forms.Platform.Android.LabelRenderer;

namespace ralsaLio.Droid.Controls
{
    public class CustomFontLabelRenderer : ScrollBarDisabledLabelRenderer
    {
        public CustomFontLabelRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(e.NewElement?.FontFamily))
            {
                try
                {
                    // The asset path is the family name plus ".ttf"; for example, FontFamily
                    // "Roboto-Bold" loads "Roboto-Bold.ttf".
                    Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, $"{ e.NewElement.FontFamily }.ttf");
                }
                catch (System.Exception ex)
                {
                    // A missing or unreadable font file is logged, and the default typeface stays
                    // in place.
                    ExceptionService.LogException(ex);
                }
            } 
        }
    }
}
