/*
 * Copies the terminal connection values from app settings into the terminal library's settings
 * interface once, at construction. Later changes to the settings object do not reach this instance
 * unless its properties are set again.
 */
using ralsaLio.Models;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Interfaces;

namespace ralsaLio.PaymentTerminals
{
    public class TerminalSettings : ITerminalSettings
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string ErcIdentification { get; set; }
        public PaymentTerminalTypeEnum PaymentTerminalType { get; set; }

        public TerminalSettings(Settings settings)
        {
            IpAddress = settings.TerminalIp;
            Port = settings.TerminalPort;
            ErcIdentification = settings.TerminalErcId;
            PaymentTerminalType = settings.PaymentTerminalType;
        }
    }
}
