/*
 * Button renderer that sets the native button's padding to zero on every side after the base
 * renderer has set it up, so the content can use the whole button area.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AppCompatButton = AndroidX.AppCompat.Widget.AppCompatButton;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button>;

namespace ralsaLio.Droid.Controls
{
    public class ExtendedButtonRenderer : ScrollBarDisabledButtonRenderer
    {
        public ExtendedButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            Control?.SetPadding(0, 0, 0, 0);
        }
    }
}
