/*
 * Reports whether the platform supports a ripple effect.
 */
namespace ralsaLio.Services
{
    public interface IEffectService
    {
        bool IsRippleEffectSupported { get; }
    }
}
