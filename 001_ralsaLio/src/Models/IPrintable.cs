/*
 * Printable object contract: raw bytes for a given printer, text renderings for PDF and preview,
 * an A4 PdfSet from a context dictionary, a file name, and path-based email containers.
 */
using System.Collections.Generic;
using System.Globalization;
using Velsara.Pdf.PDF;

namespace ralsaLio.Models
{
    public interface IPrintable
    {
        string AppCenterSetName { get; }
        CultureInfo CultureInfo { get; }

        IEnumerable<byte> GetParagonForParagonPrinter(Printer printer);
        string GetParagonForPdf();
        string GetParagonForPreview();
        PdfSet GetA4Pdf(Dictionary<string, object> context);
        string GetPdfFileName();
        Utils.EmailContainer GetSharePdfEmailContainer(string path);
        Utils.EmailContainer GetSendPdfEmailContainer(string path);
    }
}
