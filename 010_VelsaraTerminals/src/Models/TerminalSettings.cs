/*
 * Connection settings for a terminal: address, port, ERC identification and terminal type, where
 * the type selects the client.
 */
using Velsara.Terminals.Enums;
using Velsara.Terminals.Interfaces;

namespace Velsara.Terminals.Models
{
    public class TerminalSettings : ITerminalSettings
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string ErcIdentification { get; set; }
        public PaymentTerminalTypeEnum PaymentTerminalType { get; set; }
    }
}
