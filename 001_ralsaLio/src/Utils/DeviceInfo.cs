/*
 * Describes the device's operating system, model, identifier and storage sizes, as filled in by
 * the platform's IDeviceInfoProvider.
 */
using ralsaLio.Models;
using ralsaLio.Providers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public class DeviceInfo : IDevice
    {
        /// <summary>
        /// Null until Initialize runs. Each call replaces it with a fresh object from the provider.
        /// </summary>
        public static DeviceInfo Instance { get; private set; }

        public static void Initialize()
        {
            Instance = DependencyService.Get<IDeviceInfoProvider>().GetDeviceInfo();
        }

        public string Os { get; set; }
        public string OsRelease { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string DeviceIdentifier { get; set; }
        public long InternalStorageSize { get; set; }
        public long InternalStorageAvailableSize { get; set; }
        public string ExternalStorageState { get; set; }
        public long ExternalStorageSize { get; set; }
        public long ExternalStorageAvailableSize { get; set; }

        /// <summary>
        /// These four IDevice members only alias the stored fields and are skipped by Json.NET, so
        /// serialized output holds each value once.
        /// </summary>
        [JsonIgnore]
        public string DeviceManufacturer => Manufacturer;
        [JsonIgnore]
        public string DeviceModel => Model;
        [JsonIgnore]
        public string DeviceOs => Os;
        [JsonIgnore]
        public string DeviceOsVersion => OsRelease;
    }
}
