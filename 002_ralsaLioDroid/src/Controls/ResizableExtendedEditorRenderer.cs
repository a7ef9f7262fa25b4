/*
 * Editor renderer for ResizableExtendedEditor that recalculates the text's content height on every
 * text change and stores it on the element in density-independent units. A touch listener stops a
 * scrolling parent from taking touches while the editor is touched, so the editor scrolls its own
 * text.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Editor>;

namespace ralsaLio.Droid.Controls
{
    public class ResizableExtendedEditorRenderer : EditorRenderer
    {
        private ralsaLio.Controls.ResizableExtendedEditor Editor { get; set; }

        public ResizableExtendedEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            Editor = e.NewElement as ralsaLio.Controls.ResizableExtendedEditor;

            if(Editor != null)
            {
                Control.TextChanged += OnTextChanged;
                Control.OverScrollMode = OverScrollMode.Always;
                Control.ScrollBarStyle = ScrollbarStyles.InsideInset;
                Control.SetOnTouchListener(new EditTextOnTouchListener());
            }
        }

        private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if(Editor != null)
            {
                // The pixel height is line count times per-line height times the spacing
                // multiplier, plus top and bottom padding. For example, 3 lines of 40 px with no
                // extra spacing, a multiplier of 1 and 10 px of padding on each side give 140 px.
                var newHeight = Control.LineCount * (Control.LineHeight + Control.LineSpacingExtra) * Control.LineSpacingMultiplier + Control.CompoundPaddingTop + Control.CompoundPaddingBottom;
                // Dividing by density converts to units; at density 2, the 140 px become 70.
                newHeight /= CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics.Density;

                Editor.ContentHeight = newHeight;
            }
        }

        private class EditTextOnTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
        {
            public bool OnTouch(Android.Views.View v, MotionEvent e)
            {
                v.Parent.RequestDisallowInterceptTouchEvent(true);

                switch (e.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Up:
                        // Lifting the finger hands touch interception back to the parent.
                        v.Parent.RequestDisallowInterceptTouchEvent(false);
                        break;
                }
                // Returning false leaves the touch to the EditText, so cursor placement and
                // scrolling still work.
                return false;
            }
        }
    }
}
