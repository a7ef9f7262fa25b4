// Stands in for 002's DroidPaymentTerminalLogExportService: the log is saved as an ASCII file.
using System.Threading.Tasks;
using ralsaLio.PaymentTerminals.Log;
using ralsaLio.Resources;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostPaymentTerminalLogExportService : PaymentTerminalLogExportServiceBase
    {
        protected override Task<string> SaveLogToFile(IFileService fileService, string fileName, string fileContent)
        {
            return fileService.SaveAsciiAsFile(fileName, fileContent);
        }

        protected override string GetSuccessDialogMessage(string resultPath)
        {
            return Strings.FileSaved;
        }
    }
}
