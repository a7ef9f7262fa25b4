/*
 * Per-send state for a UDP request, adding the count of bytes sent.
 */
using System.Net.Sockets;

namespace Velsara.Terminals.Utils
{
    internal class RequestStateContainer : StateContainer
    {
        internal int BytesSent { get; set; }

        public RequestStateContainer(UdpClient client) : base(client)
        {
        }
    }
}
