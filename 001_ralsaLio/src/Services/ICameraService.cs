/*
 * Asynchronous camera initialization, permission check and request, plus an availability flag.
 */
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface ICameraService
    {
        Task Initialize();
        bool IsCameraAvailable { get; }
        Task<bool> IsCameraPermissionGranted();
        Task<bool> RequestCameraPermission();
    }
}
