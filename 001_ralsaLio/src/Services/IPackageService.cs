/*
 * Gives the packages path, optionally prompting a selection, and reads or deletes a start package
 * URI.
 */
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IPackageService
    {
        Task<string> GetPackagesPath(bool selectIfNotSet);

        string GetStartPackageUri();

        void DeleteStartPackageUri();
    }
}
