/*
 * Base effect for tap feedback: attached Color and LuminosityChange properties define the tap
 * color, and the effect id is chosen from whether the platform supports ripples, falling back to
 * the background-swap effect.
 */
using ralsaLio.Services;
using ralsaLio.Utils.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class TapColorEffect : RoutingEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color?), typeof(TapColorEffect), null);

        public static readonly BindableProperty LuminosityChangeProperty =
            BindableProperty.CreateAttached("LuminosityChange", typeof(double), typeof(TapColorEffect), 0.2);
        private static string tapColorEffectId;
        internal static string TapColorEffectId
        {
            get
            {
                // Cached after the first read, so the dependency service is consulted only while
                // the cache is empty and later instances reuse the same id.
                if (tapColorEffectId == null)
                {
                    if (DependencyService.Get<IEffectService>().IsRippleEffectSupported)
                    {
                        tapColorEffectId = $"{EffectConstants.ResolutionGroupName}.{nameof(RippleEffect)}";
                    }
                    else
                    {
                        tapColorEffectId = $"{EffectConstants.ResolutionGroupName}.{nameof(ChangeBackgroundOnClickEffect)}";
                    }
                }
                return tapColorEffectId;
            }
        }

        internal TapColorEffect() : base(TapColorEffectId) { }
        /// <summary>
        /// Example: with Color unset, the result is BackgroundColor.ChangeLuminosity(0.2) by
        /// default; a set Color is returned unchanged.
        /// </summary>
        public static Color GetColor(VisualElement view) => (Color?)view.GetValue(ColorProperty) ?? view.BackgroundColor.ChangeLuminosity(GetLuminosityChange(view));
        public static double GetLuminosityChange(VisualElement view) => (double)view.GetValue(LuminosityChangeProperty);
    }
}
