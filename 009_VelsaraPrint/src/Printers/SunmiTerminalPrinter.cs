/*
 * Adapts BasePrinter to the Sunmi terminal by overriding the command byte sequences for the
 * character set, bold and font size.
 */
using Velsara.Print.Models;

namespace Velsara.Print.Printers
{
    /// <summary>
    /// Sunmi terminal printer
    /// </summary>
    public class SunmiTerminalPrinter : BasePrinter
    {
        public SunmiTerminalPrinter(PrinterSettings printerSettings) : base(printerSettings)
        {
        }

        public override byte[] CharSet
        {
            get
            {
                // Each getter builds a new array on every read, so no caller shares or alters
                // another caller's command sequence.
                return new byte[] { 0x1C, 0x2E, 0x1b, 0x74, 0x12 };
            }
        }
        public override byte[] BoldOn
        {
            get { return new byte[] { 0x1b, 0x45, 0x1 }; }
        }
        public override byte[] BoldOff
        {
            get { return new byte[] { 0x1b, 0x45, 0x0 }; }
        }
        public override byte[] NormalFont
        {
            // The normal and small font commands are empty arrays, so selecting either font emits
            // no bytes.
            get { return new byte[] { }; }
        }
        public override byte[] SmallFont
        {
            get { return new byte[] { }; }
        }
    }
}
