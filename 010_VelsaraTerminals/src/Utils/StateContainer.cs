/*
 * Base state for an asynchronous UDP exchange: the client in use and a completion source, created
 * here, whose completion signals the code awaiting the exchange.
 */
using System.Threading.Tasks;
using Velsara.Terminals.Clients.PaymentTerminals;
using Velsara.Terminals.Extensions;
using System.Net.Sockets;

namespace Velsara.Terminals.Utils
{
    internal abstract class StateContainer
    {
        internal UdpClient Client { get; }
        internal TaskCompletionSource<object> TaskCompletionSource { get; }

        internal StateContainer(UdpClient client)
        {
            Client = client;
            TaskCompletionSource = new TaskCompletionSource<object>();
        }
    }
}
