/*
 * Replaces every formatting command with an empty array, so styled text comes out as plain encoded
 * text with line feeds. Paper cut and cash drawer keep the BasePrinter sequences.
 */
using Velsara.Print.Models;

namespace Velsara.Print.Printers
{
    public class PreviewPrinter : BasePrinter
    {
        public PreviewPrinter(PrinterSettings printerSettings) : base(printerSettings)
        { }

        public override byte[] PrinterInit => new byte[] { };
        public override byte[] CharSet => new byte[] { };
        public override byte[] BoldOn => new byte[] { };
        public override byte[] BoldOff => new byte[] { };
        public override byte[] NormalFont => new byte[] { };
        public override byte[] SmallFont => new byte[] { };
    }
}
