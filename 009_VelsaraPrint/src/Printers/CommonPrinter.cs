/*
 * Supplies fixed command byte sequences for character set, bold and font size. Init, line feed,
 * paper cut and cash drawer commands come from BasePrinter. IntermecPrinter builds on this class.
 */
using Velsara.Print.Models;
using Velsara.Print.Printers;

namespace Velsara.Print.Printers
{
    /// <summary>
    /// Třída pro tiskárnu.
    /// </summary>
    public class CommonPrinter : BasePrinter
    {
        public CommonPrinter(PrinterSettings printerSettings) : base(printerSettings)
        { }
        public override byte[] CharSet => new byte[] { 27, 116, 18 };
        public override byte[] BoldOn => new byte[] { 27, 69, 1 };
        public override byte[] BoldOff => new byte[] { 27, 69, 0 };
        public override byte[] NormalFont => new byte[] { 27, 77, 0 };
        public override byte[] SmallFont => new byte[] { 27, 77, 2 };
    }
}
