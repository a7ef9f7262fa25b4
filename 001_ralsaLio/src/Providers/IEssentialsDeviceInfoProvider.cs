/*
 * Exposes only a read-only flag telling whether the platform is UWP.
 */
namespace ralsaLio.Providers
{
    public interface IEssentialsDeviceInfoProvider
    {
        bool IsUwpPlatform { get; }
    }
}
