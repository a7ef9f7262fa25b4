using System.ComponentModel;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Effects
{
    /// <summary>
    /// Effect to hide controls
    /// </summary>
    public class HiddenEffect : PlatformEffect
    {
        /// <summary>
        /// Called when [attached].
        /// </summary>
        protected override void OnAttached()
        {
            // The attached IsHidden value is applied at once, so a control marked hidden never
            // shows before the first property change.
            var isHidden = ralsaLio.Effects.HiddenEffect.GetIsHidden(Element);
            // Invisible rather than Gone, so the hidden control still keeps its space in the
            // layout.
            Control.Visibility = isHidden ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// Called when [detached].
        /// </summary>
        protected override void OnDetached()
        {
            // Removing the effect always makes the control visible again, whatever IsHidden held.
            Control.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Called when [element property changed].
        /// </summary>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            // Only a change of the attached IsHidden property is acted on; other properties leave
            // visibility alone.
            if (args.PropertyName == ralsaLio.Effects.HiddenEffect.IsHiddenProperty.PropertyName)
            {
                var isHidden = ralsaLio.Effects.HiddenEffect.GetIsHidden(Element);
                Control.Visibility = isHidden ? ViewStates.Invisible : ViewStates.Visible;
            }
        }
    }
}
