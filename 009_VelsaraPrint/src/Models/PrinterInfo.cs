using Velsara.Print.Constants;

namespace Velsara.Print.Models
{
    /// <summary>
    /// Identifies one printer and how to reach it. FullName is built from the port, the name and
    /// the optional order number.
    /// </summary>
    public class PrinterInfo
    {
        public string PrinterName { get; set; }

        public string MacAddress { get; set; }

        public PrinterType PrinterType { get; set; }

        public PrinterPort PrinterPort { get; set; }

        public string ModelName { get; set; }

        public string UsbSerialNumber { get; set; }

        public string FullName
        {
            get
            {
                // The order number tells apart printers that share a name. For example, port Usb,
                // name "Kitchen" and order 2 give "Usb: Kitchen (2)". Without a number the result
                // is "Usb: Kitchen".
                var orderPart = OrderNumber.HasValue ? $" ({OrderNumber})" : string.Empty;
                return $"{PrinterPort}: {PrinterName}{orderPart}";
            }
        }
        public int? OrderNumber { get; set; }
        public int TcpPortNumber { get; set; }


        /// <summary>
        /// Needed so the object can be built empty and filled through its setters.
        /// </summary>
        public PrinterInfo() { }
        /// <summary>
        /// PrinterInfo with full params
        /// </summary>
        /// <param name="printerName">Printer readable name; ideally unique</param>
        /// <param name="macAddress">Worldwide IEEE 802 MAC address</param>
        /// <param name="printerType">Printer type</param>
        /// <param name="printerPort">Printer communication port</param>
        /// <param name="modelName">Printer model name</param>
        /// <param name="usbSerialNumber">USB serial number</param>
        /// <param name="tcpPortNumber">TCP port number</param>
        public PrinterInfo(string printerName, string macAddress, PrinterType printerType, PrinterPort printerPort, string modelName = "", string usbSerialNumber = "", int tcpPortNumber = 0)
        {
            PrinterType = printerType;
            PrinterName = printerName;
            MacAddress = macAddress;
            ModelName = modelName;
            UsbSerialNumber = usbSerialNumber;
            PrinterPort = printerPort;
            TcpPortNumber = tcpPortNumber;
        }
    }
}
