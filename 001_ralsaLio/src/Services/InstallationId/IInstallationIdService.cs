/*
 * Reads and stores an installation id string asynchronously.
 */
using System.Threading.Tasks;

namespace ralsaLio.Services.InstallationId
{
    public interface IInstallationIdService
    {
        Task<string> GetInstallationId();

        Task SetInstallationId(string installationId);
    }
}
