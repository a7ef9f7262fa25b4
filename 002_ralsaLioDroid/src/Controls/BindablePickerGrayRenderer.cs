/*
 * Picker renderer that keeps all of the arrow renderer's behaviour and only supplies a different
 * drawable resource id for the arrow background.
 */
using Android.Content;
using ralsaLio.Droid.Controls;

namespace ralsaLio.Droid.Controls
{
    public class BindablePickerGrayRenderer : BindablePickerWithArrowRenderer
    {
        protected override int ArrowResourceId => 2131165312;

        public BindablePickerGrayRenderer(Context context) : base(context)
        {
        }
    }
}
