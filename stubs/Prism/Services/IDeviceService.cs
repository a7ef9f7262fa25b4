// Stand-in for Prism.Forms' IDeviceService: the app registers it; nothing in the app asks it for
// anything.
namespace Prism.Services
{
    public interface IDeviceService
    {
    }
}
