// Stands in for 002's DroidExportService: PDFs are written to the documents' pdf folder (or the
// temp folder); what the phone hands to a PDF viewer or a share sheet is told on the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Host.Platform;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Pdf.PDF;
using Xamarin.Forms;

namespace Host.Droid
{
    public class HostExportService : ExportServiceBase, IExportService
    {
        /// <summary>
        /// Nothing is shown or shared when nothing was written.
        /// </summary>
        public async Task ExportAsPdf(IPrintable printable, bool useTempDir, bool share, IPdfPrinter printer)
        {
            string pdfPath = await base.SaveAsPdf(printable, useTempDir, printer);

            if (string.IsNullOrEmpty(pdfPath))
            {
                return;
            }

            if (share)
            {
                EmailContainer email = printable.GetSharePdfEmailContainer(pdfPath);
                HeadlessPlatform.Notify("share " + pdfPath + (string.IsNullOrWhiteSpace(email.To) ? string.Empty : " to " + email.To) + ", subject \"" + email.Subject + "\"");
            }
            else
            {
                HeadlessPlatform.Notify("open PDF " + pdfPath);
            }
        }

        public Task SendPdfViaEmail(IPrintable printable, IPdfPrinter printer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A4 documents are drawn with the Arial faces, receipts with the monospaced ones.
        /// </summary>
        protected override Task<Dictionary<string, object>> CreateDictionary(string userFullName, PrintFormat printFormat)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (printFormat == PrintFormat.A4)
            {
                parameters.Add(PdfSet.ArialStream, OpenFont(HostFonts.Arial));
                parameters.Add(PdfSet.ArialBoldStream, OpenFont(HostFonts.ArialBold));
                parameters.Add(PdfSet.ArialNarrowStream, OpenFont(HostFonts.ArialNarrow));
            }
            else if (printFormat == PrintFormat.Paragon)
            {
                parameters.Add(PdfSet.CourierStream, OpenFont(HostFonts.Monospace));
                parameters.Add(PdfSet.CourierBoldStream, OpenFont(HostFonts.MonospaceBold));
            }
            else
            {
                throw new NotImplementedException();
            }

            parameters.Add("UserFullName", userFullName);

            return Task.FromResult(parameters);
        }

        /// <summary>
        /// A file of that name is kept: the new one gets a "(n)" suffix.
        /// </summary>
        protected override async Task<string> SaveAsPdf(string pdfPath, PdfSet pdfSet)
        {
            pdfPath = await DependencyService.Get<IFileService>().AddSuffixIfFileExists(pdfPath, "({0})");
            Directory.CreateDirectory(Path.GetDirectoryName(pdfPath) ?? string.Empty);

            using (Stream stream = new FileStream(pdfPath, FileMode.Create))
            {
                if (pdfSet.TrySaveAsFile(stream))
                {
                    return pdfPath;
                }

                throw new IOException(Strings.ExportPdfFailed);
            }
        }

        protected override string GetPdfFilePath(string fileName, bool useTempDir)
        {
            HostFileService fileService = new HostFileService();
            return Path.Combine(useTempDir ? fileService.TempPath : fileService.PdfPath, fileName);
        }

        private static Stream OpenFont(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
