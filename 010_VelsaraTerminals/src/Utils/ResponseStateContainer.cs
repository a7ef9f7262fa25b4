/*
 * Per-receive state for a UDP reply, carrying the parsed terminal response alongside the shared
 * client and completion source.
 */
using System.Net.Sockets;
using Velsara.Terminals.Models.Responses;

namespace Velsara.Terminals.Utils
{
    internal class ResponseStateContainer : StateContainer
    {
        internal TerminalResponse Response { get; set; }

        internal ResponseStateContainer(UdpClient client) : base(client)
        {
        }
    }
}
