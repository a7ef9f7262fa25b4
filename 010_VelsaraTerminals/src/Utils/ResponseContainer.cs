/*
 * Pairs a parsed terminal response with a flag showing whether waiting for it timed out.
 */
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Resources;

namespace Velsara.Terminals.Utils
{
    internal class ResponseContainer
    {
        internal TerminalResponse Response { get; set; }
        internal bool Timeouted { get; set; }
    }
}
