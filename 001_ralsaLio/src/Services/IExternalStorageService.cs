/*
 * Exports a package or XML to a given path, asynchronously.
 */
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IExternalStorageService
    {
        Task ExportPackage(string path);

        Task ExportXml(string path);
    }
}
