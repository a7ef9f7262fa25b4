/*
 * Effect that runs the element's attached long-press command when the native view is long-clicked,
 * unless the collection view renderer's static suppression flag is raised. The handler is
 * subscribed once on attach and removed on detach, guarded by the attached flag.
 */
using Android.Views;
using ralsaLio.Droid.Controls;
using ralsaLio.Effects;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    public class LongPressEffect : PlatformEffect
    {
        /// <summary>
        /// The lock is static, so all instances serialize their attach and detach, while the
        /// attached flag belongs to each instance.
        /// </summary>
        static readonly object LockObj = new object();

        private bool attached;

        protected override void OnAttached()
        {
            // Container is used when present, otherwise Control.
            View view = Container ?? Control;

            lock (LockObj)
            {
                if (!attached)
                {
                    view.LongClick += OnLongClick;
                    attached = true;
                }
            }
        }

        private void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            if (LongPressDisabledDuringScrollingCollectionViewRenderer.IsLongPressSuppressed) return;

            var command = ralsaLio.Effects.LongPressEffect.GetCommand(Element);
            if (command != null)
            {
                var parameter = ralsaLio.Effects.LongPressEffect.GetCommandParameter(Element);
                // CanExecute is checked with the same parameter that Execute then receives, so a
                // disabled command is skipped.
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }        
        }

        protected override void OnDetached()
        {
            View view = Container ?? Control;

            lock (LockObj)
            {
                if (attached)
                {
                    try
                    {
                        // If the native view is already disposed, unsubscribing throws
                        // ObjectDisposedException. It is ignored and attached is still reset.
                        view.LongClick -= OnLongClick;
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
