/*
 * Routing effect resolved under the shared group name as ShadowEffect.
 */
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base($"{EffectConstants.ResolutionGroupName}.{nameof(ShadowEffect)}") { }
    }
}
