using System;
using System.Threading.Tasks;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals.Clients.Network
{
    /// <summary>
    /// Contract for the transport used by terminal clients. The request type parameter is
    /// contravariant, so a client built for a base request type can stand in where a derived
    /// request type is expected.
    /// </summary>
    internal interface ITerminalNetworkClient<in TTerminalRequest>
        where TTerminalRequest : ITerminalRequest
    {
        /// <summary>
        /// Aktivuje udane podany job co ma využit nastvený network client
        /// </summary>
        Task ProcessClientJob(Func<Task> clientJob);

        /// <summary>
        /// Odešle požadavek na terminál se zadaným timeoutem
        /// </summary>
        Task<bool> SendRequest(TTerminalRequest request, int timeout);

        /// <summary>
        /// Odešle požadavek na terminál <see cref="ITerminalRequest"/>
        /// </summary>
        Task<bool> SendRequest(TTerminalRequest request);

        /// <summary>
        /// Přijme odpověď z terminálu typu <see cref="ResponseContainer"/>
        /// </summary>
        Task<ResponseContainer> ReceiveResponse(int timeout);

        /// <summary>
        /// Přijme odpověď z terminálu
        /// </summary>
        Task<ResponseContainer> ReceiveResponse();

        /// <summary>
        /// Naváže spojení s daným terminálem
        /// </summary>
        Task Connect();

        /// <summary>
        /// Uzavře spojení
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Applies terminal settings to the client; the settings must be supplied before Connect
        /// and the send or receive calls can use them.
        /// </summary>
        void InitializeClient(ITerminalSettings terminalSettings);


        /// <summary>
        /// Callback that receives network log entries; it is settable so the owning client can pass
        /// on its own logger.
        /// </summary>
        Action<IPaymentTerminalLogData> NetworkClientLogger { get; set; }
    }
}
