/*
 * A template for platform device info. Subclasses supply each value through the protected abstract
 * getters. GetDeviceInfo calls all ten getters and copies their results into a new DeviceInfo
 * object on every call, so nothing is cached between calls.
 */
using ralsaLio.Utils;

namespace ralsaLio.Providers
{
    public abstract class DeviceInfoProviderBase : IDeviceInfoProvider
    {
        protected abstract string GetOs();

        protected abstract string GetOsRelease();

        protected abstract string GetManufacturer();

        protected abstract string GetModel();

        protected abstract string GetDeviceUniqueIdentifier();

        protected abstract long GetInternalStorageSize();

        protected abstract long GetInternalStorageAvailableSize();

        protected abstract string GetExternalStorageState();

        protected abstract long GetExternalStorageSize();

        protected abstract long GetExternalStorageAvailableSize();

        public DeviceInfo GetDeviceInfo()
        {
            // The getters run in the listed order, so the external storage state is read before
            // any storage size. A getter that throws stops the whole snapshot.
            return new DeviceInfo
            {
                Os = GetOs(),
                OsRelease = GetOsRelease(),
                Manufacturer = GetManufacturer(),
                Model = GetModel(),
                DeviceIdentifier = GetDeviceUniqueIdentifier(),
                ExternalStorageState = GetExternalStorageState(),
                InternalStorageSize = GetInternalStorageSize(),
                InternalStorageAvailableSize = GetInternalStorageAvailableSize(),
                ExternalStorageSize = GetExternalStorageSize(),
                ExternalStorageAvailableSize = GetExternalStorageAvailableSize()
            };
        }
    }
}
