/*
 * In-memory IPdfPrinter holding only a printer port and a print format, with no database table.
 */
using ralsaLio.Constants;
using Velsara.Print.Constants;
using System.Runtime.CompilerServices;

namespace ralsaLio.Models
{
    public class PdfPrinter : IPdfPrinter
    {
        public PrinterPort Port { get; set; }

        public PrintFormat Format { get; set; }
    }
}
