/*
 * Picker renderer that, for BindablePickerWithArrow elements, subscribes to the element's Focused
 * event. When ShowArrow is set, it also replaces the native background with the drawable chosen by
 * the overridable ArrowResourceId. On focus it hides the soft keyboard, then clears native focus
 * 200 ms later on the main thread. Subclasses change only the drawable id or add styling after
 * OnElementChanged.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using ralsaLio.Controls;
using ralsaLio.Droid.Controls;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Context = Android.Content.Context;

namespace ralsaLio.Droid.Controls
{
    public class BindablePickerWithArrowRenderer : PickerRenderer
    {
        protected virtual int ArrowResourceId => 2131165313;

        /// <summary>
        /// Holds the focus delegate that is passed to WeakRefEventAggregator, keeping a reference
        /// to it for as long as the renderer lives.
        /// </summary>
        private System.Action<object, FocusEventArgs> onPickerFocusAction;

        public BindablePickerWithArrowRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
        
            if (Control != null)
            {
                if (e.NewElement is BindablePickerWithArrow bindablePicker)
                {
                    onPickerFocusAction = new System.Action<object, FocusEventArgs>(OnPickerFocused);
                    bindablePicker.Focused += WeakRefEventAggregator.AddHandler<System.EventHandler<FocusEventArgs>>(bindablePicker, onPickerFocusAction);
                
                    if (bindablePicker.ShowArrow)
                    {
                        Control.SetBackground(ContextCompat.GetDrawable(Context, ArrowResourceId));
                    }
                }
            }
        }

        private void OnPickerFocused(object sender, FocusEventArgs e)
        {
            var inputService = Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputService != null)
            {
                // The token comes from the activity's currently focused view. If the context is
                // not a FormsAppCompatActivity or nothing has focus, the keyboard is left as it
                // is.
                var token = (Context as FormsAppCompatActivity)?.CurrentFocus?.WindowToken;
                if (token != null)
                {
                    inputService.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                }
            }

            // The delay runs off the UI thread, and only ClearFocus is marshalled back, because
            // native views must be touched on the main thread.
            Task.Run(async () =>
            {
                await Task.Delay(200);
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // An exception from the native call, for example when the renderer was torn
                    // down during the delay, is logged rather than thrown.
                    try
                    {
                        Control?.ClearFocus();
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionService.LogException(ex);
                    }
                });
            });
        }
    }
}
