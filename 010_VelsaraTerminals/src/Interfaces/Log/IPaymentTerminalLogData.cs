/*
 * Public view of one log entry for terminal traffic; identity, application time, direction and
 * text are read-only, while the terminal time, terminal type and transport can be assigned after
 * the entry exists.
 */
using System;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Log;

namespace Velsara.Terminals.Interfaces.Log
{
    public interface IPaymentTerminalLogData
    {
        Guid Id { get; }
        DateTimeOffset AppTimestamp { get; }
        DateTimeOffset? TerminalTimestamp { get; set; }
        CommunicationDirectionEnum CommunicationDirection { get; }
        PaymentTerminalTypeEnum PaymentTerminalType { get; set; }
        CommunicationTypeEnum CommunicationType { get; set; }
        string Message { get; }
    }
}
