// Stands in for 002's DroidPackageService: packages lie in the fixed package folder; a package the
// phone was opened with is kept until the app takes it.
using System.Threading.Tasks;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostPackageService : IPackageService
    {
        /// <summary>
        /// The package the phone opened the app with (a file opened from another app); the host is
        /// never opened with one, so it stays empty.
        /// </summary>
        public static string StartPackageUri { get; set; }

        public Task<string> GetPackagesPath(bool selectIfNotSet)
        {
            return Task.FromResult(new HostFileService().PackagePath);
        }

        public string GetStartPackageUri()
        {
            return StartPackageUri;
        }

        public void DeleteStartPackageUri()
        {
            StartPackageUri = null;
        }
    }
}
