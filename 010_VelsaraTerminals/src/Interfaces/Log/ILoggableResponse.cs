/*
 * Adds an optional terminal-reported time to logged messages; null means none was given.
 */
using System;

namespace Velsara.Terminals.Interfaces.Log
{
    internal interface ILoggableResponse : ILoggableMessage
    {
        DateTimeOffset? TerminalTimestamp { get; }
    }
}
