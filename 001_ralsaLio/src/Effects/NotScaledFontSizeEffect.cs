/*
 * Routing effect whose id joins the shared group name with its class name.
 */
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class NotScaledFontSizeEffect : RoutingEffect
    {
        public static string EffectId
            => $"{EffectConstants.ResolutionGroupName}.{nameof(NotScaledFontSizeEffect)}";

        public NotScaledFontSizeEffect() : base(EffectId)
        {
        }
    }
}
