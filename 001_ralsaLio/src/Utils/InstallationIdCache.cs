/*
 * Holds the installation id fetched from IInstallationIdService.
 */
using System.Threading.Tasks;
using ralsaLio.Providers;
using ralsaLio.Services.InstallationId;

namespace ralsaLio.Utils
{
    public static class InstallationIdCache
    {
        /// <summary>
        /// Null until Initialize has been awaited, so read it only after that.
        /// </summary>
        public static string InstallationId { get; private set; }

        public static async Task Initialize()
        {
            InstallationId = await ContainerProvider.Resolve<IInstallationIdService>().GetInstallationId();
        }
    }
}
