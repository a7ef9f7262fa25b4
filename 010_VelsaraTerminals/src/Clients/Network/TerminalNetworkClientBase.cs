/*
 * Shared base for the terminal network clients. It keeps the terminal's address taken from
 * settings and routes request and response log entries to a caller-supplied logger.
 * InitializeClient must run before any derived client connects, because IpAddress, Port and
 * IpEndPoint are only set there. Subclasses supply the transport and tag every log entry with
 * their CommunicationType.
 */
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Log;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.Network
{
    internal abstract class TerminalNetworkClientBase<TTerminalRequest> : ITerminalNetworkClient<TTerminalRequest>
        where TTerminalRequest : ITerminalRequest
    {
        /// <summary>
        /// A field rather than a property, so a derived client can pass it by ref; the UDP client's
        /// receive callback overwrites it with the sender's endpoint.
        /// </summary>
        protected IPEndPoint IpEndPoint;

        public abstract Task ProcessClientJob(Func<Task> clientJob);
        public abstract Task<bool> SendRequest(TTerminalRequest request, int timeout);
        public abstract Task<bool> SendRequest(TTerminalRequest request);
        public abstract Task<ResponseContainer> ReceiveResponse(int timeout);
        public abstract Task<ResponseContainer> ReceiveResponse();
        public abstract Task Connect();
        public abstract void CloseConnection();

        protected abstract CommunicationTypeEnum CommunicationType { get; }

        protected IPAddress IpAddress { get; private set; }

        protected int Port { get; private set; }

        protected string ErcIdentification { get; private set; }

        public void InitializeClient(ITerminalSettings terminalSettings)
        {
            // IPAddress.Parse throws FormatException when the setting is not a valid IP literal.
            IpAddress = IPAddress.Parse(terminalSettings.IpAddress);
            Port = terminalSettings.Port;
            ErcIdentification = terminalSettings.ErcIdentification;

            IpEndPoint = new IPEndPoint(IpAddress, Port);
        }

        public Action<IPaymentTerminalLogData> NetworkClientLogger { get; set; }

        protected void LogRequest(ILoggableRequest loggableRequest)
        {
            var logData = loggableRequest.CreateLogData();
            LogData(logData);
        }

        protected void LogResponse(ILoggableResponse loggableResponse)
        {
            var logData = loggableResponse.CreateLogData();
            LogData(logData);
        }

        private void LogData(IPaymentTerminalLogData logData)
        {
            // The transport is stamped here, so the code that creates log data does not need to
            // know which client sends it.
            logData.CommunicationType = CommunicationType;
            // The delegate is invoked directly, so NetworkClientLogger must be assigned before
            // anything is logged; an unset logger throws NullReferenceException.
            NetworkClientLogger(logData);
        }


    }
}
