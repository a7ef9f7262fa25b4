/*
 * Read-only device description: manufacturer, model, operating system and its version.
 */
namespace ralsaLio.Models
{
    public interface IDevice
    {
        string DeviceManufacturer { get; }
        string DeviceModel { get; }
        string DeviceOs { get; }
        string DeviceOsVersion { get; }
    }
}
