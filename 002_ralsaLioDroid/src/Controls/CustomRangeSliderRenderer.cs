/*
 * Range slider renderer that replaces the default thumbs with drawn circles. Normal and pressed
 * thumbs use the element's ActiveColor, and the disabled thumb uses the control's DefaultColor.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.RangeSlider;
using Xamarin.RangeSlider.Forms;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.RangeSlider.Forms.RangeSlider>;

namespace ralsaLio.Droid.Controls
{
    public class CustomRangeSliderRenderer : RangeSliderRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Both are needed: Element supplies the colour and Control receives the images.
            if (Element == null || Control == null)
            {
                return;
            }

            var color = Element.ActiveColor.ToAndroid();

            Control.SetCustomThumbImage(GetCustomThumbImage(color));
            Control.SetCustomThumbPressedImage(GetCustomThumbImage(color));
            Control.SetCustomThumbDisabledImage(GetCustomThumbImage(Control.DefaultColor));
        }

        private Bitmap GetCustomThumbImage(Android.Graphics.Color color)
        {
            var shape = new OvalShape();
            var shapeDrawable = new ShapeDrawable(shape);
            shapeDrawable.Paint.Color = color;

            var thumbDrawable = new LayerDrawable(new Drawable[] { shapeDrawable });
            // Insetting the single layer by 19 px on each side of the 80 px bounds leaves a
            // centred circle 80 - 2*19 = 42 px across, with transparent space around it.
            thumbDrawable.SetLayerInset(0, 19, 19, 19, 19);

            var size = 80;
            thumbDrawable.SetBounds(0, 0, size, size);
            // Each call draws a new bitmap, so the three thumb states get separate images.
            return BitmapUtil.DrawableToBitmap(thumbDrawable);
        }
    }
}
