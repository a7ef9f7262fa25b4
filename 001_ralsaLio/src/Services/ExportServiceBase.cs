/*
 * Turns a printable document into a PDF set and saves it through platform-specific subclasses.
 * GetPdf builds the template context, picks A4 or paragon layout from the printer format and
 * records a print event. SaveAsPdf then chooses the file path and writes inside the storage
 * permission container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Utils;
using Velsara.Pdf.PDF;

namespace ralsaLio.Services
{
    public abstract class ExportServiceBase
    {
        /// <summary>Creates a dictionary with data for template engine.</summary>
        protected abstract Task<Dictionary<string, object>> CreateDictionary(string userFullName, PrintFormat printFormat);
        
        protected abstract string GetPdfFilePath(string fileName, bool useTempDir);
        
        /// <summary>Saves PDF at the given path.</summary>
        /// <returns>null when success; an error message when failure</returns>
        protected abstract Task<string> SaveAsPdf(string pdfPath, PdfSet pdfSet);
        
        /// <summary>
        /// The context is built with an empty user name. Formats other than A4 and Paragon throw
        /// before any event is recorded.
        /// </summary>
        protected async Task<PdfSet> GetPdf(IPrintable printable, IPdfPrinter printer)
        {
            Dictionary<string, object> context = await CreateDictionary(string.Empty, printer.Format);

            PdfSet pdfSet = printer.Format switch
            {
                PrintFormat.A4 => printable.GetA4Pdf(context),
                PrintFormat.Paragon => GetParagonPdf(printable.GetParagonForPdf(), context),
                _ => throw new EnumValueNotImplementedException<PrintFormat>(printer.Format)
            };

            // The print event is sent only after a PDF set was built; the null argument is passed
            // as is.
            AppCenterEventService.InvokeEvent(new AppCenterPrintEventParams(printer.Port, printable.AppCenterSetName, printer.Format, null, printable.CultureInfo));

            return pdfSet;
        }

        /// <summary>Ulozi dokument do souboru.</summary>
        public async Task<string> SaveAsPdf(IPrintable printable, bool useTempDir, IPdfPrinter printer)
        {
            var pdfSet = await GetPdf(printable, printer);

            string path = GetPdfFilePath(printable.GetPdfFileName(), useTempDir);
            // The write runs inside the storage permission container. The result is the abstract
            // SaveAsPdf's null on success or its error message.
            return await PermissionContainer.DoInStoragePermissionContainer(() => SaveAsPdf(path, pdfSet));
        }

        private PdfParagon GetParagonPdf(string paragonAsString, Dictionary<string, object> context)
        {
            return new PdfParagon(paragonAsString, context);
        }
    }
}
