/*
 * Reuses CommonPrinter's commands and only changes the line feed sequence. Every break made by
 * FormatLongString or PlaceNextString gains the extra bytes.
 */
using Velsara.Print.Models;
using Velsara.Print.Printers;

namespace Velsara.Print.Printers
{
    public class IntermecPrinter : CommonPrinter
    {
        public override byte[] LineFeed => new byte[] { 10, 32, 32, 32 };
        public IntermecPrinter(PrinterSettings printerSettings) : base(printerSettings)
        {}
    }
}
