/*
 * Sends nexo purchase and diagnosis requests to a Sunmi terminal through the lazily created
 * network client from the base class, then reads one response and turns it into a typed result.
 * Each supported operation builds a request, sends it, and passes the send outcome to
 * ProcessTerminalRequest, which reads a response only if sending worked. Failure text comes from
 * GetTerminalResponseMessage. Reversal and completion of preauthorization throw
 * NotSupportedException.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Clients.Network;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.Requests.Nexo;
using Velsara.Terminals.Models.Results;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Resources;
using Velsara.Terminals.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.PaymentTerminals
{
    /// <summary>
	/// HTTPSunmi nexo terminal PaymentTerminal class.
	/// </summary>
	/// <seealso cref="PaymentTerminalClientBase" />
	internal class HttpSunmiPaymentTerminalClient : PaymentTerminalClientBase<NexoClient, NexoRequestBase>
    {
        /// <summary>
        /// Maps raw server response text to resource messages by exact, case-sensitive match. For
        /// example, "User Cancel" is mapped, while "user cancel" falls through and is returned
        /// unchanged.
        /// </summary>
        private readonly Dictionary<string, string> terminalResponseDictionary = new Dictionary<string, string>
        {
            {HttpSunmiErrCanceledByUser, SunmiErrors.ErrCancledByUser },
            {HttpSunmiErrTimeouted, SunmiErrors.ErrTimeouted }
        };

        private const string HttpSunmiErrCanceledByUser = "User Cancel";
        private const string HttpSunmiErrTimeouted = "Card read timeout";

        /// <summary>
        /// Process transaction requestion to terminal.
        /// </summary>
        /// <param name="purchaseTerminalData">The purchase data.</param>
        /// <returns>Task with PaymentTerminalResult as a result.</returns>
        public override async Task<PaymentTerminalResult> ProcessPayment(IPurchaseTerminalData purchaseTerminalData)
        {
            var requestModel = new NexoPurchaseRequest(purchaseTerminalData);
            var successVal = await TerminalNetworkClient.SendRequest(requestModel).ConfigureAwait(false);
            var result =
                await ProcessTerminalRequest<PaymentTerminalResult>(successVal).ConfigureAwait(false);
            
            if (!result.Success)
            {
                // After a failed send, ResponseMessage is still null, so the generic send-failure
                // text is used. After a terminal rejection, the message was already set from the
                // response and is kept.
                result.ResponseMessage = result.ResponseMessage ?? Strings.SendRequestFailed;
                return result;
            }
            // The variable symbol is copied from the request built above, and only when the
            // payment succeeds.
            result.VariableSymbol = requestModel.PaymentRequest.ProprietaryTags.VariableSymbol;
            
            return result;
        }

        /// <summary>
        /// Transaction reversal is not supported by this terminal.
        /// </summary>
        /// <param name="reversalTerminalData">The reversal data.</param>
        /// <returns>Never returns.</returns>
        public override Task<ReversalTerminalResult> ProcessReversal(IReversalTerminalData reversalTerminalData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Completion of preauthorization is not supported here; calling it always throws.
        /// </summary>
        public override Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(ICompletionOfPreauthorizationTerminalData completionOfPreauthorizationTerminalData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Process diagnosis request to terminal.
        /// </summary>
        /// <returns>Task with TestTerminalResult as a result.</returns>
        public override async Task<TestTerminalResult> TestConnection()
        {
            var nexoRequest = new NexoDiagnosisRequest();

            // Follows the same send-then-read path as payment. However, no fallback message is
            // applied, so a failed send returns a result with no ResponseMessage.
            var successVal = await TerminalNetworkClient.SendRequest(nexoRequest).ConfigureAwait(false);
            return await ProcessTerminalRequest<TestTerminalResult>(successVal).ConfigureAwait(false);
        }

        
        /// <summary>
        /// Gets type of the payment terminal.
        /// </summary>
        protected override PaymentTerminalTypeEnum PaymentTerminalType => PaymentTerminalTypeEnum.SunmiNexo;

        private async Task<TResult> ProcessTerminalRequest<TResult>(bool isRequestSentSuccessfully)
            where TResult : TerminalResult, new()
        {
            // Success starts as the send outcome. If sending failed, the method returns without
            // reading, and the message stays unset.
            var terminalResult = new TResult()
            {
                Success = isRequestSentSuccessfully
            };
            if (!isRequestSentSuccessfully)
            {
                return terminalResult;
            }
            var terminalResponse = await TerminalNetworkClient.ReceiveResponse().ConfigureAwait(false);

            // Only an explicit true from the terminal counts as success. Anything else reports
            // failure with a mapped message.
            terminalResult.Success = terminalResponse.Response.Success == true;
            if (!terminalResult.Success)
            {
                terminalResult.ResponseMessage = GetTerminalResponseMessage(terminalResponse.Response);
            }
            return terminalResult;
        }

        /// <inheritdoc />
        protected override string GetTerminalResponseMessage(TerminalResponse terminalResponse)
        {
            // A missing response or missing server text yields the read-failure message, so this
            // method never returns null.
            if (terminalResponse?.ServerResponse == null)
            {
                return Strings.ReadResponseFailed;
            }

            // Text that is not in the dictionary is passed through verbatim, so a message like
            // "Card declined" reaches the caller as the terminal sent it.
            if (!terminalResponseDictionary.TryGetValue(terminalResponse.ServerResponse, out var message))
            {
                message = terminalResponse.ServerResponse;
            }

            return message;
        }
    }
}
