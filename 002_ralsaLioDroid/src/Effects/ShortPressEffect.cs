/*
 * Effect that runs the element's attached tap command on a native click. It subscribes once on
 * attach and unsubscribes on detach like LongPressEffect, but has no scrolling suppression.
 */
using Android.Views;
using ralsaLio.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    public class ShortPressEffect : PlatformEffect
    {
        static readonly object LockObj = new object();

        private bool attached;

        protected override void OnAttached()
        {
            // Container is used when present, otherwise Control.
            Android.Views.View view = (Container ?? Control);
            lock (LockObj)
            {
                if (!attached)
                {
                    view.Click += OnClick;
                    attached = true;
                }
            }
        }

        void OnClick(object sender, System.EventArgs e)
        {
            var command = ralsaLio.Effects.ShortPressEffect.GetCommand(Element);
            if (command != null)
            {
                var parameter = ralsaLio.Effects.ShortPressEffect.GetCommandParameter(Element);
                // CanExecute is checked with the same parameter that Execute then receives.
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }

        protected override void OnDetached()
        {
            Android.Views.View view = (Container ?? Control);
            lock (LockObj)
            {
                if (attached)
                {
                    try
                    {
                        // A disposed native view throws on unsubscribe. The exception is swallowed
                        // and attached is reset, so a later attach subscribes again.
                        view.Click -= OnClick;
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                    attached = false;
                }
            }
        }
    }
}
