/*
 * Turns one PrinterPort value into display data, using the enum's underlying integer as the id and
 * its member name from ToString as the shortcut. All three properties are set once, in the
 * constructor.
 */
using Velsara.Print.Constants; 

namespace Velsara.Print.Models
{
    public class PrinterPortInfo
    {
        public int PrinterPortId { get; set; }
        public string PrinterPortShortcut { get; set; }
        public string PrinterPortName { get; set; }

        public PrinterPortInfo(PrinterPort printerPort)
        {
            PrinterPortId = (int)printerPort;
            PrinterPortShortcut = printerPort.ToString();
            PrinterPortName = GetPrinterPortName(printerPort);
        }

        private string GetPrinterPortName(PrinterPort printerPort)
        {
            return string.Empty;
        }
    }
}
