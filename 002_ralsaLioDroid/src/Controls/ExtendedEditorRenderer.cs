/*
 * Editor renderer that makes the keyboard's Next and Previous actions move focus to the next or
 * previous focusable view.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Xamarin.Forms;
using ElementChangedEventArgs = Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Editor>;
using AndroidView = Android.Views.View;
using AndroidEditText = Android.Widget.EditText;
using EditorRenderer = Xamarin.Forms.Platform.Android.EditorRenderer;

namespace ralsaLio.Droid.Controls
{
    public class ExtendedEditorRenderer : EditorRenderer
    {
        public ExtendedEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            Control?.SetOnEditorActionListener(new EditorActionListener());
        }

        class EditorActionListener : Java.Lang.Object, AndroidEditText.IOnEditorActionListener
        {
            public bool OnEditorAction(Android.Widget.TextView v, ImeAction actionId, KeyEvent e)
            {
                FocusSearchDirection? direction = null;
                if (actionId == ImeAction.Next)
                {
                    direction = FocusSearchDirection.Forward;
                }
                else if (actionId == ImeAction.Previous)
                {
                    direction = FocusSearchDirection.Backward;
                }

                // Any other action, such as Done, leaves direction null and returns false, so the
                // default handling runs.
                if (direction != null)
                {
                    var next = v.FocusSearch((FocusSearchDirection)direction);
                    if (next != null)
                    {
                        // Returning true reports the action as handled. That happens only when a
                        // target was found but refused focus; a successful move or a missing
                        // target returns false.
                        if (!next.RequestFocus((FocusSearchDirection)direction))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
