/*
 * Runs an operation and, when it fails for lack of storage access, explains the need to the user,
 * requests storage write permission and retries the operation.
 */
using ralsaLio.Exceptions;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;

using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.Droid.Services
{
    public class DroidPermissionService : IPermissionService
    {
        public async Task<T> DoInStoragePermissionContainer<T>(Func<Task<T>> action)
        {
            T result = default;
            bool tryAgain;
            do
            {
                try
                {
                    result = await action();
                    tryAgain = false;
                }
                catch (UnauthorizedAccessException e)
                {
                    // If permission is already granted, the denial has another cause and a retry
                    // would not help, so the error is wrapped and thrown.
                    if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        throw new InaccessiblePathException(e);
                    }

                    PermissionStatus status = PermissionStatus.Unknown;
                    // The explanation dialog is awaited before the system permission request, and
                    // both run on the main thread.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Permission, Strings.OperationNeedsExternalStoragePermission, Strings.Ok);
                        status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    });

                    if (status != PermissionStatus.Granted)
                    {
                        throw new InaccessiblePathException(e);
                    }

                    // After a grant the action runs once more; if it throws again, the status is
                    // now granted and the check above throws, so there is at most one retry.
                    tryAgain = true;
                }
            } while (tryAgain);


            return result;
        }
    }
}
