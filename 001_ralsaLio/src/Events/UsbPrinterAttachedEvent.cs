/*
 * Prism event carrying a PrinterInfo payload from the print library.
 */
using Prism.Events;
using Velsara.Print.Models;

namespace ralsaLio.Events
{
    public class UsbPrinterAttachedEvent : PubSubEvent<PrinterInfo>
    {
    }
}
