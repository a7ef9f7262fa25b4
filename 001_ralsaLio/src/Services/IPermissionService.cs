/*
 * Runs an asynchronous action inside storage-permission handling and returns its result.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IPermissionService
    {
        Task<T> DoInStoragePermissionContainer<T>(Func<Task<T>> action);
    }
}
