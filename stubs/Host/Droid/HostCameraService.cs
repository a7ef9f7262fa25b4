// Stands in for 002's DroidCameraService: this machine has no camera, so none is available and no
// permission for it is granted.
using System.Threading.Tasks;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostCameraService : ICameraService
    {
        public bool IsCameraAvailable => false;

        public Task Initialize()
        {
            return Task.CompletedTask;
        }

        public Task<bool> IsCameraPermissionGranted()
        {
            return Task.FromResult(false);
        }

        public Task<bool> RequestCameraPermission()
        {
            return Task.FromResult(false);
        }
    }
}
