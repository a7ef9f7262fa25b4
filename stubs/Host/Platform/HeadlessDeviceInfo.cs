// Stands in for Xamarin.Forms' Android DeviceInfo (Device.Info): a phone screen in portrait.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            this.CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
