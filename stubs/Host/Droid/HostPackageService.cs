// Stands in for 002's DroidPackageService: packages lie in the fixed package folder; a package the
// phone was opened with is kept until the app takes it.
using System.Threading.Tasks;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostPackageService : IPackageService
    {
        /// <summary>
        /// The package the app was started with (the host's --package option).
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
