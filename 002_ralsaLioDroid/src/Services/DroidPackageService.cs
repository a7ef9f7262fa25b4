/*
 * Supplies the package folder from DroidFileService and holds a start-package URI that is read and
 * cleared through this service.
 */
using ralsaLio.Services;

using System.Threading.Tasks;

namespace ralsaLio.Droid.Services
{
    class DroidPackageService : IPackageService
    {
        public Task<string> GetPackagesPath(bool selectIfNotSet)
        {
            return Task.FromResult(new DroidFileService().PackagePath);
        }

        /// <summary>
        /// Static, so a value set anywhere is shared by every instance until DeleteStartPackageUri
        /// clears it.
        /// </summary>
        public static string StartPackageUri { get; set; }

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
