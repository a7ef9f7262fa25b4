/*
 * Returns a DeviceInfo object through one parameterless call.
 */
using ralsaLio.Utils;

namespace ralsaLio.Providers
{
    public interface IDeviceInfoProvider
    {
        DeviceInfo GetDeviceInfo();
    }
}
