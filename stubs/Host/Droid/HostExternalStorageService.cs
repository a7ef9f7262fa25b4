// Stands in for 002's DroidExternalStorageServices: what the phone hands to the share sheet (an
// e-mail with the file to the company's address) is told on the screen.
using System.IO;
using System.Threading.Tasks;
using Host.Platform;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace Host.Droid
{
    public class HostExternalStorageService : IExternalStorageService
    {
        public Task ExportPackage(string path)
        {
            return ExportFile(path, "application/ralsaLio");
        }

        public Task ExportXml(string path)
        {
            return ExportFile(path, "text/xml");
        }

        private static Task ExportFile(string path, string mimeType)
        {
            return Task.Run(() =>
            {
                Company activeCompany = CompanyCacheProvider.ActiveCompany;
                string emailText = string.Format(Strings.EmailTextExport, Path.GetExtension(path));
                EmailContainer emailContainer = new EmailContainer
                {
                    Body = EmailHelper.GetEmailBody(activeCompany, emailText),
                    Subject = Path.GetFileName(path),
                    To = activeCompany.Email
                };
                HeadlessPlatform.Notify("share " + path + " (" + mimeType + ")"
                    + (string.IsNullOrWhiteSpace(emailContainer.To) ? string.Empty : " to " + emailContainer.To)
                    + ", subject \"" + emailContainer.Subject + "\"");
            });
        }
    }
}
