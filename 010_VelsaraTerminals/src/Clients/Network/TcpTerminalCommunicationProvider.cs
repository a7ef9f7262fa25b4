/*
 * Talks to a terminal over TCP, with fixed five-second defaults for connecting, sending and
 * reading. ProcessClientJob creates a fresh TcpClient that lasts for one job. Inside that job the
 * caller must Connect and then run ProcessNetworkStream, which opens the stream that SendRequest
 * and ReceiveResponse share through the networkStream field. Both directions are logged through
 * the base class. Sends and reads run synchronously and return already completed tasks.
 */
using Velsara.Common.Extensions;
using Velsara.Terminals.Models.Log;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Resources;
using Velsara.Terminals.Utils;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.Network
{
    internal class TcpTerminalCommunicationProvider : TerminalNetworkClientBase<IBProtocolTerminalRequest>
    {
        /// <summary>
        /// Created for each job by ProcessClientJob and disposed when that job ends.
        /// </summary>
        private TcpClient client;
        /// <summary>
        /// Assigned only inside ProcessNetworkStream; SendRequest and ReceiveResponse need to run
        /// within that scope.
        /// </summary>
        private NetworkStream networkStream;

        private const int DefaultConnectTimeout = 5_000;
        private const int DefaultSendRequestTimeout = 5_000;
        private const int DefaultReceiveResponseTimeout = 5_000;

        public async override Task Connect()
        {
            var connectTask = client.ConnectAsync(IpAddress, Port);

            var timeoutTask = Task.Delay(DefaultConnectTimeout);

            //wait until the connection established or timeout runs out
            if (await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false) == timeoutTask)
            {
                //dont let Task.ConnectAsync to be unobserved when it fails later, because we handle the exception here
                connectTask.IgnoreErrorsUntilCompleted();
                // On timeout the caller gets a TimeoutException that carries the send-failed
                // message text.
                throw new TimeoutException(Strings.SendRequestFailed);
            }
        }

        public override void CloseConnection()
        {
            client.Close();
        }

        protected override CommunicationTypeEnum CommunicationType => CommunicationTypeEnum.TcpClient;

        public async override Task ProcessClientJob(Func<Task> clientJob)
        {
            // Each job gets its own TcpClient, so a connection never outlives the job that opened
            // it.
            using (client = new TcpClient())
            {
                await clientJob().ConfigureAwait(false);
            }
        }

        internal async Task ProcessNetworkStream(Func<Task> streamJob)
        {
            // GetStream needs a connected client, so Connect must have completed before this runs.
            using (networkStream = client.GetStream())
            {
                await streamJob().ConfigureAwait(false);
            }
        }

        public override Task<ResponseContainer> ReceiveResponse()
        {
            return ReceiveResponse(DefaultReceiveResponseTimeout);
        }

        public override Task<ResponseContainer> ReceiveResponse(int timeout)
        {
            var responseContainer = new ResponseContainer
            {
                Response = null,
                Timeouted = true
            };

            // Only one Read call is made, so the response holds just what that single call
            // returns.
            var responseBuffer = new Byte[client.ReceiveBufferSize];

            networkStream.ReadTimeout = timeout;
            var readBytes = networkStream.Read(responseBuffer, 0, responseBuffer.Length);
            // Read returns 0 when the peer has closed the stream; that case returns the timed-out
            // container built above.
            if (readBytes == 0)
            {
                return Task.FromResult(responseContainer);
            }

            // Only the bytes actually read are kept: if 40 bytes arrive into an 8 192-byte buffer,
            // the response is built from a 40-byte array.
            TerminalResponse response = new TerminalResponse(responseBuffer.Take(readBytes).ToArray());

            LogResponse(response);

            responseContainer = new ResponseContainer
            {
                Response = response,
                Timeouted = false
            };

            return Task.FromResult(responseContainer);
        }

        public override Task<bool> SendRequest(IBProtocolTerminalRequest request, int timeout)
        {
            LogRequest(request);

            // The timeout is in milliseconds and applies to the blocking Write below.
            networkStream.WriteTimeout = timeout;
            networkStream.Write(request.MessageData, 0, request.Message.Length);

            // Always true; a failed write surfaces as an exception from Write rather than as
            // false.
            return Task.FromResult(true);
        }

        public override Task<bool> SendRequest(IBProtocolTerminalRequest request)
        {
            return SendRequest(request, DefaultSendRequestTimeout);
        }


    }
}
