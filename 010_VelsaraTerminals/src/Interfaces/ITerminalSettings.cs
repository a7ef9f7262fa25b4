/*
 * Settings for reaching a terminal over the network and choosing which terminal type to use.
 */
using Velsara.Terminals.Enums;

namespace Velsara.Terminals.Interfaces
{
    public interface ITerminalSettings
    {
        string IpAddress { get; set; }
        int Port { get; set; }
        string ErcIdentification { get; set; }
        PaymentTerminalTypeEnum PaymentTerminalType { get; set; }
    }
}
