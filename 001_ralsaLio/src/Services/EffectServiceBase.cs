/*
 * Reports the ripple effect as unsupported; the property is not virtual, so derived services keep
 * false.
 */
namespace ralsaLio.Services
{
    public abstract class EffectServiceBase : IEffectService
    {
        public bool IsRippleEffectSupported => false;
    }
}
