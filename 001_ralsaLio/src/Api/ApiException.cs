/*
 * Exception for API errors whose message can be shown to the user in an error dialog with a single
 * OK button.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Resources;
using ralsaLio.Services;
using Xamarin.Forms;

namespace ralsaLio.Api
{
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }

        public async Task ShowException()
        {
            // The dialog service is resolved from DependencyService's global instance on each
            // call, so one must be registered before this runs.
            var dialogService = DependencyService.Get<IDialogService>(DependencyFetchTarget.GlobalInstance);
            await dialogService.ShowDialogAsync(Strings.Error, Message, Strings.Ok, null);
        }
    }
}
