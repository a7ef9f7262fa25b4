/*
 * Read-only printer settings: the port and the print format.
 */
using ralsaLio.Constants;
using Velsara.Print.Constants;

namespace ralsaLio.Models
{
    public interface IPdfPrinter
    {
        PrinterPort Port { get; }
        PrintFormat Format { get; }
    }
}
