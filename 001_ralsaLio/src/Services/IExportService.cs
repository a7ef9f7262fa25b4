/*
 * Produces PDF output from a printable object through a supplied printer: saving to a returned
 * path, sending by e-mail, or exporting with optional sharing.
 */
using ralsaLio.Models;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IExportService
    {
        Task<string> SaveAsPdf(IPrintable printable, bool useTempDir, IPdfPrinter printer);

        Task SendPdfViaEmail(IPrintable printable, IPdfPrinter printer);

        Task ExportAsPdf(IPrintable printable, bool useTempDir, bool share, IPdfPrinter printer);
    }
}
