/*
 * Reports to shared code that ripple effects are not supported on Android.
 */
using ralsaLio.Services;

namespace ralsaLio.Droid.Services
{
    public class DroidEffectService : IEffectService
    {
        public bool IsRippleEffectSupported => false;
    }
}
