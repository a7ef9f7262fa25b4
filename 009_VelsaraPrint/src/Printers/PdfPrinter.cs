/*
 * Writes text marker strings instead of printer control bytes for bold and font size, and writes
 * nothing for init and character set. Paper cut, cash drawer and line feed still use the
 * BasePrinter defaults.
 */
using Velsara.Print.Models;
using Velsara.Print.Printers;
using Velsara.Print.Resources;
using System.Text;

namespace Velsara.Print.Printers
{
    public class PdfPrinter : BasePrinter
    {
        /// <summary>
        /// Holds the code page 852 encoding used to turn the marker strings into bytes, the same
        /// code page GetBytes uses for text.
        /// </summary>
        private Encoding Encoding { get; }

        public PdfPrinter(PrinterSettings printerSettings) : base(printerSettings)
        {
            this.Encoding = Encoding.GetEncoding(Strings.CodePage852);
        }

        public override byte[] PrinterInit => new byte[] { };
        public override byte[] CharSet => new byte[] { };
        public override byte[] BoldOn => Encoding.GetBytes("##BoldOn##");
        public override byte[] BoldOff => Encoding.GetBytes("##BoldOff##");
        public override byte[] NormalFont => Encoding.GetBytes("##SmallOff##");
        public override byte[] SmallFont => Encoding.GetBytes("##SmallOn##");
    }
}
