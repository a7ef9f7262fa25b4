/*
 * Runs payment, reversal, preauthorization-completion and connection-test exchanges with a
 * terminal over the UDP client. Each main operation first runs TestConnection in its own client
 * job, then opens a second job. There it sends its request and reads responses until a transaction
 * result matches the request or a read times out. Only the payment path recovers from a timeout,
 * by passivating the terminal and asking for the last transaction. Outcomes are written into a
 * result object created at the start and returned after the job. Failed sends throw
 * TerminalException; timeouts and declines show up only as fields on the result.
 */
using Velsara.Terminals.Clients.Network;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Models.Results;
using Velsara.Terminals.Resources;
using Velsara.Terminals.Utils;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.PaymentTerminals
{
    internal class UdpCsobPaymentTerminalClient : BProtocolPaymentTerminalClientBase<UdpTerminalNetworkClient>
    {
        /// <summary>
        /// Built anew on each access, so every message gets the same header values, including
        /// message number '1'.
        /// </summary>
        private TransactionHeaderSettings TransactionHeaderSettings
            => new TransactionHeaderSettings
            {
                MessageNumber = '1',
                ErcIdentification = TerminalSettings.ErcIdentification,
                UseDefaultCrc = true
            };

        public async override Task<Models.Results.PaymentTerminalResult> ProcessPayment(Interfaces.IPurchaseTerminalData purchaseTerminalData)
        {
            var terminalResult = new Models.Results.PaymentTerminalResult();

            // A failed test returns early, with its timeout flag or its response code and message
            // copied onto terminalResult.
            var connectionResult = await TestConnectionBeforeMainRequest(terminalResult).ConfigureAwait(false);
            if (!connectionResult.Success)
            {
                return terminalResult;
            }

            // The test ran in its own job, so a new UdpClient is bound and connected here.
            await TerminalNetworkClient.ProcessClientJob(async () =>
            {
                await TerminalNetworkClient.Connect().ConfigureAwait(false);

                // Milliseconds for the first wait; it is raised to 60 000 once the terminal sends
                // anything unrelated.
                var timeout = 5000;

                // The preauthorization flag picks the request type; both types go through the same
                // IPurchaseRequest flow below.
                IPurchaseRequest purchaseRequest = purchaseTerminalData.IsPreauthorizationEnabled ?
                    new PreauthorizationRequest() :
                    (IPurchaseRequest)new NormalPurchaseRequest();

                purchaseRequest.Initialize(TransactionHeaderSettings, purchaseTerminalData);
                if (!await TerminalNetworkClient.SendRequest(purchaseRequest).ConfigureAwait(false))
                {
                    // The exception escapes the job, so the UdpClient is disposed and
                    // ProcessPayment throws instead of returning a result.
                    throw new Exceptions.TerminalException(Strings.SendRequestFailed);
                }

                ResponseContainer responseContainer;

                var timeouted = false;
                var responseMatchWithRequest = false;
                // The loop ends on the first timeout or on a transaction result matching the
                // request's transaction type; any other message keeps it reading. Example: an
                // unrelated message arrives within 5 s, timeout becomes 60 000, and the next read
                // may wait up to a minute.
                while (true)
                {
                    responseContainer = await TerminalNetworkClient.ReceiveResponse(timeout).ConfigureAwait(false);
                    if (responseContainer.Timeouted)
                    {
                        timeouted = true;
                        break;
                    }

                    if (responseContainer.Response.Type == ResponseTypeEnum.TransactionResult &&
                        purchaseRequest.MatchWithResponse(responseContainer.Response, purchaseRequest.RequestData.TransactionType))
                    {
                        responseMatchWithRequest = true;
                        break;
                    }
                    else
                    {
                        // Terminal has sent some other response. It means, that terminal has done something on
                        // its own after it has recieved our request.

                        // To continue in communication with terminal, it is important to wait bit longer
                        // so that terminal could wrap up the process properly.
                        // Because of that expanding the timeout value for termianl to finish it work.
                        timeout = 60_000;
                    }
                }

                // The first timeout does not set Timeouted; terminalResult.Timeouted becomes true
                // only if the recovery read below also times out.
                if (timeouted)
                {
                    // Send passivate request is do save and cease current processes running on the POS terminal.
                    var passivateRequest = new PassivateRequest();
                    passivateRequest.Initialize(TransactionHeaderSettings);
                    // The result of the passivate send is ignored; only the last-transaction
                    // request has to go out.
                    await TerminalNetworkClient.SendRequest(passivateRequest).ConfigureAwait(false);

                    var lastTransactionRequest = new GetLastTransactionRequest();
                    lastTransactionRequest.Initialize(TransactionHeaderSettings);
                    if (!await TerminalNetworkClient.SendRequest(lastTransactionRequest).ConfigureAwait(false))
                    {
                        throw new Exceptions.TerminalException(Strings.SendRequestFailed);
                    }

                    // Reads with the default 5 s timeout until a transaction result matches
                    // GetLastTransaction, skipping any other messages.
                    do
                    {
                        responseContainer = await TerminalNetworkClient.ReceiveResponse().ConfigureAwait(false);
                        if (responseContainer.Timeouted)
                        {
                            terminalResult.Timeouted = true;
                            break;
                        }
                    }
                    while (responseContainer.Response.Type != ResponseTypeEnum.TransactionResult ||
                        !purchaseRequest.MatchWithResponse(responseContainer.Response, TransactionTypeEnum.GetLastTransaction));

                    // A match from the last-transaction query is handled below as if it were the
                    // reply to the purchase.
                    responseMatchWithRequest = !responseContainer.Timeouted;
                }

                // Without a match nothing is filled in, and the result keeps its defaults plus any
                // Timeouted flag.
                if (responseMatchWithRequest)
                {
                    // Success is compared with true, so false and null both skip the success
                    // fields, while code and message are still copied for declines.
                    if (responseContainer.Response.Success == true)
                    {
                        SetSuccessTerminalResult(terminalResult, responseContainer, purchaseRequest);
                    }

                    SetTerminalResultResponseCodeAndMessage(terminalResult, responseContainer.Response);
                }
            }).ConfigureAwait(false);

            // Returned whether or not a response matched; callers read Timeouted, the response
            // code and the success fields.
            return terminalResult;
        }

        public async override Task<ReversalTerminalResult> ProcessReversal(Interfaces.IReversalTerminalData reversalTerminalData)
        {
            var terminalResult = new ReversalTerminalResult();

            var connectionResult = await TestConnectionBeforeMainRequest(terminalResult).ConfigureAwait(false);
            if (!connectionResult.Success)
            {
                return terminalResult;
            }

            // Reversal has no passivate or last-transaction recovery: a read timeout sets
            // Timeouted and ends the exchange.
            await TerminalNetworkClient.ProcessClientJob(async () =>
            {
                await TerminalNetworkClient.Connect().ConfigureAwait(false);

                var request = new ReversalRequest();
                request.Initialize(TransactionHeaderSettings, reversalTerminalData);
                if (!await TerminalNetworkClient.SendRequest(request).ConfigureAwait(false))
                {
                    throw new Exceptions.TerminalException(Strings.SendRequestFailed);
                }

                // Same waiting rule as the payment loop: 5 s at first, 60 s after any unrelated
                // message.
                var timeout = 5000;

                var responseMatchWithRequest = false;
                ResponseContainer responseContainer;
                while (true)
                {
                    responseContainer = await TerminalNetworkClient.ReceiveResponse(timeout).ConfigureAwait(false);
                    if (responseContainer.Timeouted)
                    {
                        terminalResult.Timeouted = true;
                        break;
                    }

                    // Matching uses the request's own transaction type, so results for other
                    // transactions are skipped.
                    if (responseContainer.Response.Type == ResponseTypeEnum.TransactionResult &&
                        request.MatchWithResponse(responseContainer.Response, request.RequestData.TransactionType))
                    {
                        responseMatchWithRequest = true;
                        break;
                    }
                    else
                    {
                        // Terminal has sent some other response. It means, that terminal has done something on
                        // its own after it has recieved our request.

                        // To continue in communication with terminal, it is important to wait bit longer
                        // so that terminal could wrap up the process properly.
                        // Because of that expanding the timeout value for termianl to finish it work.
                        timeout = 60_000;
                    }
                }

                if (responseMatchWithRequest)
                {
                    if (responseContainer.Response.Success == true)
                    {
                        SetSuccessTerminalResult(terminalResult);
                    }

                    SetTerminalResultResponseCodeAndMessage(terminalResult, responseContainer.Response);
                }
            }).ConfigureAwait(false);

            return terminalResult;
        }

        public async override Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(
            Interfaces.ICompletionOfPreauthorizationTerminalData completionOfPreauthorizationTerminalData)
        {
            var terminalResult = new CompletionOfPreauthorizationTerminalResult();

            var connectionResult = await TestConnectionBeforeMainRequest(terminalResult).ConfigureAwait(false);
            if (!connectionResult.Success)
            {
                return terminalResult;
            }

            // Same flow as reversal, with the completion request and its transaction type.
            await TerminalNetworkClient.ProcessClientJob(async () =>
            {
                await TerminalNetworkClient.Connect().ConfigureAwait(false);

                var request = new CompletionOfPreauthorizationRequest();
                request.Initialize(TransactionHeaderSettings, completionOfPreauthorizationTerminalData);
                if (!await TerminalNetworkClient.SendRequest(request).ConfigureAwait(false))
                {
                    throw new Exceptions.TerminalException(Strings.SendRequestFailed);
                }

                var timeout = 5000;

                var responseMatchWithRequest = false;
                ResponseContainer responseContainer;
                while (true)
                {
                    responseContainer = await TerminalNetworkClient.ReceiveResponse(timeout).ConfigureAwait(false);
                    if (responseContainer.Timeouted)
                    {
                        terminalResult.Timeouted = true;
                        break;
                    }

                    if (responseContainer.Response.Type == ResponseTypeEnum.TransactionResult &&
                        request.MatchWithResponse(responseContainer.Response, request.RequestData.TransactionType))
                    {
                        responseMatchWithRequest = true;
                        break;
                    }
                    else
                    {
                        // Terminal has sent some other response. It means, that terminal has done something on
                        // its own after it has recieved our request.

                        // To continue in communication with terminal, it is important to wait bit longer
                        // so that terminal could wrap up the process properly.
                        // Because of that expanding the timeout value for termianl to finish it work.
                        timeout = 60_000;
                    }
                }

                if (responseMatchWithRequest)
                {
                    if (responseContainer.Response.Success == true)
                    {
                        SetSuccessTerminalResult(terminalResult);
                    }

                    SetTerminalResultResponseCodeAndMessage(terminalResult, responseContainer.Response);
                }
            }).ConfigureAwait(false);

            return terminalResult;
        }

        /// <summary>
        /// Runs TestConnection and, on failure, copies either the timeout flag or the response code
        /// and message onto the caller's result, never both. The test result is returned so the
        /// caller can stop early.
        /// </summary>
        private async Task<TestTerminalResult> TestConnectionBeforeMainRequest<TMainResult>(TMainResult mainResult)
            where TMainResult : TerminalResult
        {
            var connectionResult = await TestConnection().ConfigureAwait(false);
            if (!connectionResult.Success)
            {
                if (connectionResult.Timeouted)
                {
                    mainResult.Timeouted = connectionResult.Timeouted;
                }
                else
                {
                    mainResult.ResponseCode = connectionResult.ResponseCode;
                    mainResult.ResponseMessage = connectionResult.ResponseMessage;
                }
            }

            return connectionResult;
        }

        public async override Task<TestTerminalResult> TestConnection()
        {
            var result = new TestTerminalResult();

            // Runs in its own client job, so its UdpClient is bound and released before the main
            // operation binds a new one on the same port.
            await TerminalNetworkClient.ProcessClientJob(async () =>
            {
                await TerminalNetworkClient.Connect().ConfigureAwait(false);

                result = await PerformTestConnection().ConfigureAwait(false);

                // Closes the client explicitly before the using block disposes it.
                TerminalNetworkClient.CloseConnection();
            }).ConfigureAwait(false);

            return result;
        }

        protected override PaymentTerminalTypeEnum PaymentTerminalType => PaymentTerminalTypeEnum.IngenicoCsob;

        protected override string GetTerminalResponseMessage(TerminalResponse terminalResponse)
        {
            // The message comes straight from the terminal's ServerResponse text.
            return terminalResponse.ServerResponse;
        }

        /// <summary>
        /// Sends a GetAppInfo request and takes the first response to arrive within the default 5 s
        /// as the answer, without checking its type.
        /// </summary>
        private async Task<TestTerminalResult> PerformTestConnection()
        {
            var request = new GetAppInfoRequest();
            request.Initialize(TransactionHeaderSettings);

            if (!await TerminalNetworkClient.SendRequest(request).ConfigureAwait(false))
            {
                throw new Exceptions.TerminalException(Strings.SendRequestFailed);
            }

            var responseContainer = await TerminalNetworkClient.ReceiveResponse().ConfigureAwait(false);

            var testTerminalResult = new TestTerminalResult();
            // A timed-out test sets only Timeouted; success fields and code stay unset.
            if (responseContainer.Timeouted)
            {
                testTerminalResult.Timeouted = true;
            }
            else
            {
                if (responseContainer.Response.Success == true)
                {
                    SetSuccessTerminalResult(testTerminalResult);
                }

                // Code and message are copied for any reply that did not time out, successful or
                // not.
                SetTerminalResultResponseCodeAndMessage(testTerminalResult, responseContainer.Response);
            }

            return testTerminalResult;
        }

    }
}
