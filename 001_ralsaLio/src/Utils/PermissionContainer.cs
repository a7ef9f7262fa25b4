/*
 * Runs an async action through the platform's storage-permission service, which is resolved from
 * DependencyService on first use and kept in a static field.
 */
using ralsaLio.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public class PermissionContainer
    {
        private static IPermissionService permissionService;
        private static IPermissionService PermissonService => permissionService ??= DependencyService.Get<IPermissionService>();
        public static async Task<T> DoInStoragePermissionContainer<T>(Func<Task<T>> action) => await PermissonService.DoInStoragePermissionContainer(action);
    }
}
