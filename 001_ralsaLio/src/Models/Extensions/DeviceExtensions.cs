/*
 * Builds a display name for a device by joining manufacturer, model, OS and OS version with single
 * spaces, with the localized Unknown text as fallback.
 */
using ralsaLio.Utils;
using System.Linq;

namespace ralsaLio.Models.Extensions
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// Vrati uzivatelsky citelne jmeno zarizeni
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static string GetUserFriendlyName(this IDevice device)
        {
            // Null parts join as empty strings, so their separating spaces stay in place.
            string name = string.Join(" ",
                device.DeviceManufacturer,
                device.DeviceModel,
                device.DeviceOs,
                device.DeviceOsVersion);

            if (string.IsNullOrEmpty(name))
            {
                return Resources.Strings.Unknown;
            }
            return name;
        }
    }
}
