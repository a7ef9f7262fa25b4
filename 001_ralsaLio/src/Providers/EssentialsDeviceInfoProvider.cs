/*
 * Reports whether Xamarin.Essentials detects that the app runs on UWP.
 */
using Xamarin.Essentials;

namespace ralsaLio.Providers
{
    class EssentialsDeviceInfoProvider : IEssentialsDeviceInfoProvider
    {
        public bool IsUwpPlatform => DeviceInfo.Platform == DevicePlatform.UWP;
    }
}
