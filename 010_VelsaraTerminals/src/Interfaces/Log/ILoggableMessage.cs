/*
 * Minimal internal shape of a logged message: its text and direction.
 */
using Velsara.Terminals.Models.Log;

namespace Velsara.Terminals.Interfaces.Log
{
    internal interface ILoggableMessage
    {
        string Message { get; }
        CommunicationDirectionEnum CommunicationDirection { get; }
    }
}
