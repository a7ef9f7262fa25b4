/*
 * Prefix for effect identifiers, joined as prefix dot effect class name.
 */
namespace ralsaLio.Effects
{
    public class EffectConstants
    {
        public const string ResolutionGroupName = "ralsaLioEffects";

    }
}
