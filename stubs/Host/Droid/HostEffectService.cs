// Stands in for 002's DroidEffectService: no ripple effect.
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostEffectService : IEffectService
    {
        public bool IsRippleEffectSupported => false;
    }
}
