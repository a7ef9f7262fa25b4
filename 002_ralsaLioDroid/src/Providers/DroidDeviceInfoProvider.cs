/*
 * Gives DeviceInfoProviderBase its Android values: build constants for manufacturer, model, OS
 * release and serial, and storage sizes from FileStorageHelper. Internal sizes are measured at
 * Environment.RootDirectory and external sizes at the external storage directory. Every size
 * getter catches any exception and returns 0, so a 0 can mean either an empty volume or one that
 * could not be read.
 */
using System;
using System.IO;
using Android.OS;
using ralsaLio.Providers;
using ralsaLio.Droid.Utils;

using Environment = Android.OS.Environment;

namespace ralsaLio.Droid.Providers
{
    public class DroidDeviceInfoProvider : DeviceInfoProviderBase
    {
        protected override string GetManufacturer() => Build.Manufacturer;

        protected override string GetOs() => "Android";

        protected override string GetOsRelease() => Build.VERSION.Release;

        protected override string GetModel() => Build.Model;

        protected override string GetDeviceUniqueIdentifier() => Build.Serial;

        /// <summary>
        /// Environment.RootDirectory is the Android system directory, so the internal size reported
        /// here is that volume's, not the app data volume's.
        /// </summary>
        protected override long GetInternalStorageSize()
        {
            try
            {
                return FileStorageHelper.GetTotalSize(Environment.RootDirectory.AbsolutePath);
            }
            catch
            {
                return 0;
            }
        }

        protected override long GetInternalStorageAvailableSize()
        {
            try
            {
                return FileStorageHelper.GetAvailableSize(Environment.RootDirectory.AbsolutePath);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The state string, such as "mounted", is reported as is; the external size getters do not
        /// check it and fall back to 0 on failure.
        /// </summary>
        protected override string GetExternalStorageState() => Environment.ExternalStorageState;

        protected override long GetExternalStorageSize()
        {
            try
            {
                return FileStorageHelper.GetTotalSize(Environment.ExternalStorageDirectory.Path);
            }
            catch
            {
                return 0;
            }
        }

        protected override long GetExternalStorageAvailableSize()
        {
            try
            {
                return FileStorageHelper.GetAvailableSize(Environment.ExternalStorageDirectory.Path);
            }
            catch
            {
                return 0;
            }
        }

        protected override string GetPlatformIdentificator() => "A";
    }
}
