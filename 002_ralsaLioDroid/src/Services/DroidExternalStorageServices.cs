/*
 * Shares an exported package or XML file through the Android share flow, pre-filling an email with
 * the active company's address, a body built around the file extension, and the file name as
 * subject. The work runs on a thread-pool task, and its outcome reaches callers through a
 * TaskCompletionSource.
 */
using ralsaLio.Constants;
using ralsaLio.Droid.Utils;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;

using System.IO;
using System.Threading.Tasks;

namespace ralsaLio.Droid.Services
{
    public class DroidExternalStorageServices : IExternalStorageService
    {
        public async Task ExportPackage(string path)
        {
            await ExportFile(path, "application/ralsaLio");
        }

        public async Task ExportXml(string path)
        {
            await ExportFile(path, "text/xml");
        }

        private Task ExportFile(string path, string mimeType)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            Task.Run(() =>
            {
                Company activeCompany = CompanyCacheProvider.ActiveCompany;

                // The export text receives the extension as its format argument, for example
                // ".xml" for data.xml.
                string emailText = string.Format(Strings.EmailTextExport, Path.GetExtension(path));

                EmailContainer emailContainer = new EmailContainer
                {
                    Body = EmailHelper.GetEmailBody(activeCompany, emailText),
                    Subject = Path.GetFileName(path),
                    To = activeCompany.Email
                };
                ShareHelper.Share(DroidFileService.GetContentUri(path), mimeType, emailContainer);

                tcs.SetResult(null);
            }).ContinueWith(t =>
            {
                // A fault is passed on as its inner exceptions, so an awaiting caller gets the
                // original exception rather than the AggregateException wrapper.
                if (t.IsFaulted)
                    tcs.SetException(t.Exception.InnerExceptions);
            });

            return tcs.Task;
        }
    }
}
