/*
 * Forwards every click on the native Android view to the shared
 * ChangeBackgroundOnClickEffect.ExecuteEffect, passing the attached Forms element as a
 * VisualElement. The handler is registered through WeakRefEventAggregator, keyed on Container,
 * when the effect attaches, and the same delegate is unregistered when it detaches.
 */
using System;

using Android.Views;

using ralsaLio.Droid.Extensions;
using ralsaLio.Effects;
using ralsaLio.Events.WeakEvents;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    internal class ChangeBackgroundOnClickEffect : PlatformEffect
    {
        private Action<object, EventArgs> onClickAction;

        protected override void OnAttached()
        {
            // The delegate is kept in a field so that OnDetached passes the very same instance to
            // RemoveHandler.
            this.onClickAction = OnClick;
            (Container ?? Control).Click += WeakRefEventAggregator.AddHandler<EventHandler>(Container, onClickAction);
        }

        protected override void OnDetached()
        {
            var view = Container ?? Control;
            try
            {
                // A native view that is already disposed when the effect detaches throws
                // ObjectDisposedException here, and the effect ignores it.
                view.Click -= WeakRefEventAggregator.RemoveHandler<EventHandler>(Container, onClickAction);
            }
            catch (ObjectDisposedException)
            {

            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            ralsaLio.Effects.ChangeBackgroundOnClickEffect.ExecuteEffect(Element as VisualElement);
        }
    }
}
