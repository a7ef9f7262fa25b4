/*
 * Fills in the Android steps of payment terminal log export, saving the log content as ASCII text
 * through the supplied file service.
 */
using ralsaLio.PaymentTerminals.Log;
using ralsaLio.Resources;
using ralsaLio.Services;
using System.Threading.Tasks;

namespace ralsaLio.Droid.Services
{
    public class DroidPaymentTerminalLogExportService : PaymentTerminalLogExportServiceBase
    {
        protected override Task<string> SaveLogToFile(IFileService fileService, string fileName, string fileContent)
        {
            return fileService.SaveAsciiAsFile(fileName, fileContent);
        }

        protected override string GetSuccessDialogMessage(string resultPath)
        {
            // The saved path is not shown, so every success uses the same localized text.
            return Strings.FileSaved;
        }
    }
}
