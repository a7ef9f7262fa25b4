/*
 * Exchanges datagrams with a terminal over UDP, with five-second defaults. ProcessClientJob binds
 * a UdpClient to a local port equal to the terminal's port and disposes it after the job. Connect
 * fixes the terminal as the default remote host. SendRequest and ReceiveResponse start Begin/End
 * socket calls, whose callbacks complete a TaskCompletionSource inside a state container. Each
 * method races that task against Task.Delay. When the delay wins, the pending operation is left to
 * finish unobserved, and the caller gets false or a timed-out container.
 */
using Velsara.Common.Extensions;
using Velsara.Terminals.Models.Log;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Utils;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.Network
{
    internal class UdpTerminalNetworkClient : TerminalNetworkClientBase<IBProtocolTerminalRequest>
    {
        private UdpClient client;

        private const int DefaultSendRequestTimeout = 5_000;
        private const int DefaultReceiveResponseTimeout = 5_000;


        public override Task Connect()
        {
            // Only sets the default remote endpoint so later sends need no address; UDP has no
            // handshake.
            client.Connect(IpEndPoint);
            return Task.CompletedTask;
        }

        public override void CloseConnection()
        {
            client.Close();
        }

        protected override CommunicationTypeEnum CommunicationType => CommunicationTypeEnum.UdpClient;

        public async override Task ProcessClientJob(Func<Task> clientJob)
        {
            // Binds locally to the same port number as the terminal; the socket lives only for
            // this job.
            using (client = new UdpClient(Port))
            {
                await clientJob().ConfigureAwait(false);
            }
        }

        public override Task<bool> SendRequest(IBProtocolTerminalRequest request)
        {
            return SendRequest(request, DefaultSendRequestTimeout);
        }

        public async override Task<bool> SendRequest(IBProtocolTerminalRequest request, int timeout)
        {
            LogRequest(request);

            var requestState = new RequestStateContainer(client);

            // The byte count comes from request.Message.Length, not from MessageData.
            client.BeginSend(request.MessageData, request.Message.Length, RequestCallback, requestState);

            var timeoutTask = Task.Delay(timeout);
            var sendTask = requestState.TaskCompletionSource.Task;

            var completedTask = await Task.WhenAny(sendTask, timeoutTask).ConfigureAwait(false);

            if (completedTask == timeoutTask)
            {
                // dont let RequestCallback continue later, because we won't listen
                sendTask.IgnoreErrorsUntilCompleted();
            }

            // True when the send task finishes before the delay, false when the delay wins.
            return completedTask == sendTask;
        }

        public override Task<ResponseContainer> ReceiveResponse()
        {
            return ReceiveResponse(DefaultReceiveResponseTimeout);
        }

        public async override Task<ResponseContainer> ReceiveResponse(int timeout)
        {
            var responseContainer = new ResponseContainer
            {
                Response = null,
                Timeouted = true
            };

            // The container carries the client into the callback and brings the parsed response
            // back.
            var responseState = new ResponseStateContainer(client);

            client.BeginReceive(ResponseCallback, responseState);

            //wait until the response receive or timeout runs out
            var timeoutTask = Task.Delay(timeout);
            var sendTask = responseState.TaskCompletionSource.Task;
            var completedTask = await Task.WhenAny(sendTask, timeoutTask).ConfigureAwait(false);

            if (completedTask == sendTask)
            {
                // A fault recorded by ResponseCallback is rethrown here as the task's
                // AggregateException.
                if (completedTask.IsFaulted && completedTask.Exception != null)
                {
                    throw completedTask.Exception;
                }

                responseContainer = new ResponseContainer
                {
                    Response = responseState.Response,
                    Timeouted = false
                };
            }
            else
            {
                //dont let ResponseCallback continue later, because we won't listen
                sendTask.IgnoreErrorsUntilCompleted();
            }

            return responseContainer;
        }

        private void RequestCallback(IAsyncResult ar)
        {
            var requestState = (RequestStateContainer)ar.AsyncState;

            try
            {
                requestState.BytesSent = requestState.Client.EndSend(ar);

                requestState.TaskCompletionSource.TrySetResult(null);
            }
            catch (Exception ex)
            {
                requestState.TaskCompletionSource.TrySetException(ex);
            }
        }

        private void ResponseCallback(IAsyncResult ar)
        {
            var responseState = (ResponseStateContainer)ar.AsyncState;

            try
            {
                // EndReceive writes the sender's address into the shared IpEndPoint field.
                var responseBuffer = responseState.Client.EndReceive(ar, ref IpEndPoint);

                responseState.Response = new TerminalResponse(responseBuffer);

                // Logged from the callback, which can still run after the waiting call has given
                // up.
                LogResponse(responseState.Response);

                responseState.TaskCompletionSource.TrySetResult(null);
            }
            catch (Exception ex)
            {
                responseState.TaskCompletionSource.TrySetException(ex);
            }
        }
    }
}
