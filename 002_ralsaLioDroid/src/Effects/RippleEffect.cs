/*
 * Effect that replaces the native view's background with a ripple in the TapColorEffect colour,
 * drawn over the element's BackgroundColor. It puts the previous background back on detach, and
 * does nothing where IEffectService reports ripples unsupported.
 */
using System;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ralsaLio.Effects;
using ralsaLio.Services;

namespace ralsaLio.Droid.Effects
{
    public class RippleEffect : PlatformEffect
    {
        private readonly object Lock = new object();
       
        /// <summary>
        /// Static cache: the service is queried once, and the answer is shared by all instances.
        /// </summary>
        private static bool? isSupported;
        private bool attached;
        private Drawable originalBackground;

        protected override void OnAttached()
        {
            if (!IsSupported) return;

            var target = Element as VisualElement;
            if (target == null) return;

            lock (Lock)
            {
                // The attached flag makes a repeated attach a no-op, so the saved background is
                // not overwritten by the ripple itself.
                if (attached) return;

                var originalBackground = new ColorDrawable(target.BackgroundColor.ToAndroid());

                var rippleBackground = new StateListDrawable();

                var rippleShape = new RippleDrawable(ColorStateList.ValueOf(TapColorEffect.GetColor(target).ToAndroid()), originalBackground, null);

                // The ripple drawable is registered only for the enabled state.
                rippleBackground.AddState(new[] { Android.Resource.Attribute.StateEnabled }, rippleShape);

                var view = Control ?? Container;

                // The native background is saved before it is replaced, so OnDetached can restore
                // that exact drawable.
                this.originalBackground = view.Background;
                view.Background = rippleBackground;
                attached = true;
            }
        }

        protected override void OnDetached()
        {
            lock (Lock)
            {
                if (!attached) return;

                var view = Control ?? Container;
                view.Background = originalBackground;
                attached = false;
            }
        }

        private static bool IsSupported
        {
            get
            {
                if (isSupported == null)
                {
                    isSupported = DependencyService.Get<IEffectService>().IsRippleEffectSupported;
                }

                return isSupported.Value;
            }
        }
    }
}
