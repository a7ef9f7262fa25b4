// Stand-in for Xamarin.Essentials' DeviceInfo: the platform as Xamarin.Forms' Device reports it.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => new DevicePlatform(Device.RuntimePlatform);
    }
}
