/*
 * Entry point for terminal operations: each public method forwards to a single client chosen by
 * the settings' terminal type. The client is created and initialized with TerminalSettings on
 * first use and then kept, so replacing TerminalSettings afterwards does not change or
 * reinitialize it. Construction registers the service as the target for silently logged
 * exceptions, which collect in SilentExceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velsara.Terminals.Clients.PaymentTerminals;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models;
using Velsara.Terminals.Models.Results;
using Velsara.Terminals.Utils;

namespace Velsara.Terminals
{
    public class TerminalService
    {
        private IPaymentTerminalClient paymentTerminalClient;
        private IPaymentTerminalClient PaymentTerminalClient
        {
            get
            {
                if (paymentTerminalClient == null)
                {
                    paymentTerminalClient = GetTerminalClientInstance();
                }
                return paymentTerminalClient;
            }
        }

        public List<Exception> SilentExceptions { get; }
        public ITerminalSettings TerminalSettings { get; set; }

        public TerminalService(ITerminalSettings terminalSettings)
        {
            TerminalSettings = terminalSettings;
            SilentExceptions = new List<Exception>();
            // Registration replaces any earlier service, so only the most recently constructed
            // TerminalService gathers silent exceptions.
            SilentExceptionHandler.RegisterTarget(this);
        }

        /// <summary>
        /// Reading PaymentTerminalClient here creates the client during construction, so an
        /// unsupported terminal type throws from this constructor rather than from the first
        /// operation.
        /// </summary>
        public TerminalService(ITerminalSettings terminalSettings, Action<IPaymentTerminalLogData> clientLogger) : this(terminalSettings)
        {
            PaymentTerminalClient.ClientLogger = clientLogger;
        }

        public async Task<PaymentTerminalResult> ProcessPayment(IPurchaseTerminalData terminalData)
        {
            return await PaymentTerminalClient.ProcessPayment(terminalData).ConfigureAwait(false);
        }

        public async Task<ReversalTerminalResult> ProcessReversal(IReversalTerminalData terminalData)
        {
            return await PaymentTerminalClient.ProcessReversal(terminalData).ConfigureAwait(false);
        }

        public async Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(ICompletionOfPreauthorizationTerminalData terminalData)
        {
            return await PaymentTerminalClient.ProcessCompletionOfPreauthorization(terminalData).ConfigureAwait(false);
        }

        public async Task<TestTerminalResult> TestConnection()
        {
            return await PaymentTerminalClient.TestConnection().ConfigureAwait(false);
        }

        private IPaymentTerminalClient GetTerminalClientInstance()
        {
            // The client is initialized with the current settings before it is cached and used.
            IPaymentTerminalClient paymentTerminalClient = CreatePaymentTerminalClientInstance();
            paymentTerminalClient.Init(TerminalSettings);
            return paymentTerminalClient;
        }

        private IPaymentTerminalClient CreatePaymentTerminalClientInstance()
        {
            // Any other type, including an out-of-range enum value, throws
            // NotImplementedException; because nothing is cached in that case, the next access
            // tries again.
            switch (TerminalSettings.PaymentTerminalType)
            {
                case Enums.PaymentTerminalTypeEnum.IngenicoCsob: return new UdpCsobPaymentTerminalClient();
                case Enums.PaymentTerminalTypeEnum.YomaniKb: return new TcpKbPaymentTerminalClient();
                case Enums.PaymentTerminalTypeEnum.SunmiNexo: return new HttpSunmiPaymentTerminalClient();
                default: throw new NotImplementedException(string.Format("Payment terminal {0} is not implemented.", TerminalSettings.PaymentTerminalType));
            }
        }
    }
}
