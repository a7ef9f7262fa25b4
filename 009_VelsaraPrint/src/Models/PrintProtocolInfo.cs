using System.Collections.Generic;
using Velsara.Print.Constants;
using Velsara.Print.Resources;

namespace Velsara.Print.Models
{
    /// <summary>
    /// The class represents information about print protocol of a printer type
    /// </summary>
    public class PrintProtocolInfo
    {
        public PrinterType PrinterType { get; set; }
        /// <summary>
        /// Name of protocol
        /// </summary>
        public string PrintProtocolName { get; set; }

        /// <summary>
        /// Pairs a printer type with the protocol name shown to the user.
        /// </summary>
        public PrintProtocolInfo(PrinterType printerType, string printProtocolName)
        {
            PrinterType = printerType;
            PrintProtocolName = printProtocolName;
        }

        /// <summary>
        /// Get all PrinterProtocolInfo for network printers
        /// </summary>
        public static IEnumerable<PrintProtocolInfo> GetNetworkPrinterProtocolInfos()
        {
            // Only these two types are offered for network printers. A new entry here makes
            // another type selectable. The names come from localized resources.
            return new List<PrintProtocolInfo>
            {
                new PrintProtocolInfo(PrinterType.Common, Strings.EscPosProtocol),
                new PrintProtocolInfo(PrinterType.StarMicronics, Strings.StarMicronicsProtocol)
            };
        }
    }
}
