// Stands in for 002's DroidPermissionService: this machine asks for no storage permission, so a
// path the action may not write to is reported as inaccessible (as on the phone once permission
// is granted).
using System;
using System.Threading.Tasks;
using ralsaLio.Exceptions;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostPermissionService : IPermissionService
    {
        public async Task<T> DoInStoragePermissionContainer<T>(Func<Task<T>> action)
        {
            try
            {
                return await action();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new InaccessiblePathException(e);
            }
        }
    }
}
