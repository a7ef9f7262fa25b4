// Stands in for 002's DroidDeviceInfoProvider: the device details of this machine, storage of the
// data folder's drive.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Host.Platform;
using ralsaLio.Providers;

namespace Host.Droid
{
    public class HostDeviceInfoProvider : DeviceInfoProviderBase
    {
        protected override string GetOs() => "Android";

        protected override string GetOsRelease() => RuntimeInformation.OSDescription;

        protected override string GetManufacturer() => "host";

        protected override string GetModel() => Environment.MachineName;

        protected override string GetDeviceUniqueIdentifier()
        {
            return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        }

        protected override long GetInternalStorageSize() => Drive()?.TotalSize ?? 0;

        protected override long GetInternalStorageAvailableSize() => Drive()?.AvailableFreeSpace ?? 0;

        /// <summary>
        /// Always "mounted", whereas Android reports the storage's actual state; the external sizes
        /// below just repeat those of the data folder's drive.
        /// </summary>
        protected override string GetExternalStorageState() => "mounted";

        protected override long GetExternalStorageSize() => GetInternalStorageSize();

        protected override long GetExternalStorageAvailableSize() => GetInternalStorageAvailableSize();

        /// <summary>
        /// Null when the drive cannot be read (reported as size 0).
        /// </summary>
        private static DriveInfo Drive()
        {
            try
            {
                return new DriveInfo(HeadlessPlatform.DataDir);
            }
            catch
            {
                return null;
            }
        }
    }
}
