/*
 * Joins the terminal request, loggable request and loggable message contracts and adds the raw
 * message bytes and transaction header.
 */
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Headers;

namespace Velsara.Terminals.Models.Requests
{
    internal interface IBProtocolTerminalRequest : ITerminalRequest, ILoggableRequest, ILoggableMessage
    {
        byte[] MessageData { get; }
        TransactionRequestHeader Header { get; }
    }
}
