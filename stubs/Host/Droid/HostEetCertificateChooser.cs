// Stands in for 002's DroidEetCertificateChooser (the Android KeyChain's certificate picker): the
// user picks a PKCS#12 file of the certificate folder, or brings one in by its path; the alias is
// the file's name (see the Velsara.Eet.Droid stand-in).
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Host.Platform;
using ralsaLio.Eet;
using Velsara.Eet.Clients;
using Xamarin.Essentials;

namespace Host.Droid
{
    public class HostEetCertificateChooser : IEetCertificateChooser
    {
        private const string Other = "other file...";
        private const string Cancel = "Cancel";

        /// <summary>
        /// Where the certificates lie (the phone's system certificate store).
        /// </summary>
        public static string CertificateFolder { get; set; }

        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        public async Task<string> ChooseCertificate(EetConfiguration config)
        {
            Directory.CreateDirectory(CertificateFolder);
            string[] certificates = Directory.GetFiles(CertificateFolder)
                .Where(f => f.EndsWith(".p12") || f.EndsWith(".pfx"))
                .Select(Path.GetFileName)
                .OrderBy(f => f)
                .ToArray();

            TaskCompletionSource<string> result = new TaskCompletionSource<string>();
            OpenDialog dialog = new OpenDialog { Kind = "action sheet", Title = "choose certificate" };
            dialog.Buttons.AddRange(certificates);
            dialog.Buttons.Add(Other);
            dialog.Buttons.Add(Cancel);
            dialog.Answer = button => result.TrySetResult(button == Cancel ? null : button);
            dialog.Cancel = () => result.TrySetResult(null);
            await MainThread.InvokeOnMainThreadAsync(() => HeadlessPlatform.Dialogs.Show(dialog));

            string chosen = await result.Task;
            if (chosen != Other)
            {
                return chosen;
            }

            // The phone's certificate install: the file is copied into the store.
            string path = await HostFileService.AskForPath("install certificate", "path of the .p12 or .pfx file (in the data folder, or absolute)", CertificateFolder);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            string alias = Path.GetFileName(path);
            string target = Path.Combine(CertificateFolder, alias);
            if (Path.GetFullPath(path) != Path.GetFullPath(target))
            {
                File.Copy(path, target, true);
            }

            return alias;
        }
    }
}
