/*
 * Exports all stored payment terminal log messages to a file. It loads them in order, tells the
 * user when there are none, and formats them into one text. A subclass saves that text and words
 * the success message, and the path it returns decides whether the success dialog appears.
 */
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.FileNameProviders;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.PaymentTerminals.Log
{
    public abstract class PaymentTerminalLogExportServiceBase : IPaymentTerminalLogExportService
    {
        public async Task Export()
        {
            var paymentTerminalLogMessageService = ContainerProvider.Resolve<IPaymentTerminalLogMessageService>();
            var logMessages = await paymentTerminalLogMessageService.GetAllLogMessagesOrderedAsync();

            // Returns before the file name or formatter is resolved, so an empty log creates no
            // file. This also keeps the formatter from receiving an empty list.
            if (!logMessages.Any())
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.NoAvailableRecords, Strings.Ok);
                return;
            }

            var fileNameProvider = ContainerProvider.Resolve<IPaymentTerminalLogFileNameProvider>();
            var fileName = fileNameProvider.GetFileName();

            var logContent = ContainerProvider.Resolve<IPaymentTerminalLogFormatter>().CreateLogFileContent(logMessages);

            IFileService fileService = DependencyService.Get<IFileService>();
            var resultPath = await SaveLogToFile(fileService, fileName, logContent);

            // A null or empty path from the subclass suppresses the dialog, so a save that
            // produces no path ends here without a message.
            if (!string.IsNullOrEmpty(resultPath))
            {
                var dialogService = DependencyService.Get<IDialogService>();
                await dialogService.ShowDialogAsync(Strings.Notification, GetSuccessDialogMessage(resultPath), Strings.Ok);
            }
        }


        protected abstract Task<string> SaveLogToFile(IFileService fileService, string fileName, string fileContent);

        protected abstract string GetSuccessDialogMessage(string resultPath);
    }
}
