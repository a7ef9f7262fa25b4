using System;
using System.Threading.Tasks;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Results;

namespace Velsara.Terminals.Clients.PaymentTerminals
{
    /// <summary>
    /// Definice klienta pro jednotlivé eftpos terminály
    /// </summary>
    internal interface IPaymentTerminalClient
    {
        /// <summary>
        /// Zpracuje zaplacení na platebním terminálu
        /// </summary>
        Task<PaymentTerminalResult> ProcessPayment(IPurchaseTerminalData purchaseTerminalData);

        /// <summary>
        /// Zpracuje stornování na platebním terminálu
        /// </summary>
        Task<ReversalTerminalResult> ProcessReversal(IReversalTerminalData reversalTerminalData);

        /// <summary>
        /// Zpracuje dokončení předautorizace
        /// </summary>
        Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(ICompletionOfPreauthorizationTerminalData completionOfPreauthorizationTerminalData);

        /// <summary>
        /// Provede testovací spojení s terminálem a zjistí informace o terminálu
        /// </summary>
        Task<TestTerminalResult> TestConnection();

        /// <summary>
        /// Inicializuje klienta s nastavením
        /// </summary>
        void Init(ITerminalSettings terminalSettings);

        /// <summary>
        /// Callback that receives log entries from this client; the caller sets it and may replace
        /// it at any time.
        /// </summary>
        Action<IPaymentTerminalLogData> ClientLogger { get; set; }
    }
}
