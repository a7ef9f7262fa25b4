/*
 * Supplies its own sequences for character set, bold, font size, paper cut and cash drawer. Only
 * PrinterInit and LineFeed keep the BasePrinter defaults. Unlike the other printers here, it
 * overrides the cut and drawer commands.
 */
using Velsara.Print.Models;
using Velsara.Print.Printers;

namespace Velsara.Print.Printers
{
    public class StarMicronicsPrinter : BasePrinter
    {
        public StarMicronicsPrinter(PrinterSettings printerSettings) : base(printerSettings)
        { }

        public override byte[] CharSet => new byte[] { 27, 29, 116, 5 };
        public override byte[] BoldOn => new byte[] { 27, 69 };
        public override byte[] BoldOff => new byte[] { 27, 70 };
        public override byte[] NormalFont => new byte[] { 27, 30, 70, 0 };
        public override byte[] SmallFont => new byte[] { 27, 30, 70, 2 };
        public override byte[] CutPaper => new byte[] { 27, 100, 1 };
        public override byte[] OpenCashDrawer => new byte[] { 27, 7, 11, 55, 7 };
    }
}
