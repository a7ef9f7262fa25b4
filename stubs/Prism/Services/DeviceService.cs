// Stand-in for Prism.Forms' DeviceService (see IDeviceService).
namespace Prism.Services
{
    public class DeviceService : IDeviceService
    {
    }
}
