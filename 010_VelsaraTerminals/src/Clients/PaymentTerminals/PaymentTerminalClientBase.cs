using Velsara.Terminals.Clients.Network;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Models.Results;
using System;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.PaymentTerminals
{
    ///<Summary>
    ///Payment terminal base class.
    ///</Summary>
    internal abstract class PaymentTerminalClientBase<TTerminalNetworkClient, TTerminalRequest> : IPaymentTerminalClient
        where TTerminalNetworkClient : class, ITerminalNetworkClient<TTerminalRequest>, new()
        where TTerminalRequest : ITerminalRequest
    {
        /// <inheritdoc />
        public abstract Task<PaymentTerminalResult> ProcessPayment(IPurchaseTerminalData purchaseTerminalData);

        /// <inheritdoc />
        public abstract Task<ReversalTerminalResult> ProcessReversal(IReversalTerminalData reversalTerminalData);

        /// <inheritdoc />
        public abstract Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(ICompletionOfPreauthorizationTerminalData completionOfPreauthorizationTerminalData);

        /// <inheritdoc />
        public void Init(ITerminalSettings terminalSettings)
        {
            // Settings are stored before the network client is created and initialized through the
            // lazy property.
            TerminalSettings = terminalSettings;
            // Touching TerminalNetworkClient here creates the client if needed, wiring its logger
            // before initialization.
            TerminalNetworkClient.InitializeClient(terminalSettings);
        }

        /// <inheritdoc />
        public abstract Task<TestTerminalResult> TestConnection();

        /// <inheritdoc />
        public Action<IPaymentTerminalLogData> ClientLogger { get; set; }

        /// <summary>
        /// Gets type of the payment terminal.
        /// </summary>
        protected abstract PaymentTerminalTypeEnum PaymentTerminalType { get; }

        /// <summary>
        /// Gets the message that corresponds the value returned by terminal.
        /// </summary>
        /// <param name="terminalResponse">The value returned by terminal.</param>
        /// <returns>Message of the specified terminal response.</returns>
        protected abstract string GetTerminalResponseMessage(TerminalResponse terminalResponse);

        /// <summary>
		/// Gets or sets the payment terminal settings.
		/// </summary>
        protected ITerminalSettings TerminalSettings { get; set; }

        /// <summary>
		/// Gets the instance of <typeparamref name="TTerminalNetworkClient"/> that is responsible for sending reqest to and receiving response 
        /// from the terminal.
		/// </summary>
		protected TTerminalNetworkClient TerminalNetworkClient => terminalNetworkClient ??
            (terminalNetworkClient = new TTerminalNetworkClient
            {
                NetworkClientLogger = LogMessage
            });

        /// <param name="logData">The log data.</param>
        private void LogMessage(IPaymentTerminalLogData logData)
        {
            // Every log entry from the network client is stamped with this terminal's type before
            // being forwarded.
            logData.PaymentTerminalType = this.PaymentTerminalType;
            // Logging is optional; with no ClientLogger set, entries are dropped.
            ClientLogger?.Invoke(logData);
        }

        /// <summary>
        /// Created on first access to TerminalNetworkClient and then reused for all requests; the
        /// lazy creation has no locking, so concurrent first access can build two clients.
        /// </summary>
        private TTerminalNetworkClient terminalNetworkClient;
    }
}
