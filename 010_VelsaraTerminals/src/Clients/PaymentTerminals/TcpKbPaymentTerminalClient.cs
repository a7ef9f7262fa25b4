/*
 * Runs a card purchase and a connectivity test against a payment terminal over TCP, using the base
 * class's TerminalNetworkClient. Each operation follows the same order: it wraps its work in
 * ProcessClientJob, connects, does one request and response exchange inside ProcessNetworkStream,
 * and then closes the connection. Both operations write into a result object created before the
 * job starts and return it once the job completes. Terminal response codes are turned into
 * readable messages through a fixed lookup.
 */
using System;
using System.Threading.Tasks;
using Velsara.Terminals.Clients.Network;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Exceptions;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Models.Results;
using Velsara.Terminals.Resources;

namespace Velsara.Terminals.Clients.PaymentTerminals
{
    internal class TcpKbPaymentTerminalClient : BProtocolPaymentTerminalClientBase<TcpTerminalCommunicationProvider>
    {
        /// <summary>
        /// A new settings object is built on every access, with message number '0' and the
        /// identification taken from TerminalSettings, so each request gets a fresh header
        /// configuration.
        /// </summary>
        private TransactionHeaderSettings TransactionHeaderSettings => new TransactionHeaderSettings
            {
                MessageNumber = '0',
                ErcIdentification = TerminalSettings.ErcIdentification
            };

        public override async Task<PaymentTerminalResult> ProcessPayment(IPurchaseTerminalData purchaseTerminalData)
        {
            var terminalResult = new PaymentTerminalResult();
            
            await TerminalNetworkClient
                .ProcessClientJob(async () =>
                {
                    // Starts as true and is cleared only when the first reply already carries
                    // data, so that reply is taken as final and the second wait and the
                    // confirmation are skipped.
                    var paymentRequestAccepted = true;
                    
                    await TerminalNetworkClient
                        .Connect()
                        .ConfigureAwait(false);
                        
                    await TerminalNetworkClient
                        .ProcessNetworkStream(async () =>
                        {
                            var normalPurchaseRequest = new NormalPurchaseRequest();
                            // The purchase data is passed straight into the request; the request
                            // builds itself from the shared header settings.
                            normalPurchaseRequest.Initialize(TransactionHeaderSettings, purchaseTerminalData);

                            if (!await TerminalNetworkClient
                                .SendRequest(normalPurchaseRequest)
                                .ConfigureAwait(false))
                            {
                                // A failed send ends the stream work by throwing, so no response
                                // is read for this request.
                                throw new TerminalException(Strings.SendRequestFailed);
                            }

                            var responseContainer = await TerminalNetworkClient
                                .ReceiveResponse()
                                .ConfigureAwait(false);

                            // A first reply with no header is treated the same as a failed send.
                            if (responseContainer.Response.Header == null)
                            {
                                throw new TerminalException(Strings.SendRequestFailed);
                            }

                            if (responseContainer.Response.Header != null &&
                                responseContainer.Response.Data != null)
                            {
                                paymentRequestAccepted = false;
                            }

                            // Used only for the second ReceiveResponse call, which is given this
                            // limit instead of the default wait that the first call uses.
                            const int totalTime = 60000;

                            if (paymentRequestAccepted)
                            {
                                // Replaces the first reply, so the code and message set below come
                                // from this final reply.
                                responseContainer = await TerminalNetworkClient
                                    .ReceiveResponse(totalTime)
                                    .ConfigureAwait(false);

                                // Only an explicit true fills in the success details; any other
                                // value leaves the result without them.
                                if (responseContainer.Response.Success == true)
                                {
                                    SetSuccessTerminalResult(terminalResult, responseContainer, normalPurchaseRequest);
                                }

                                // The confirmation goes out after the final reply whether or not
                                // the payment succeeded.
                                var confirmRequest = new ConfirmRequest();
                                confirmRequest.Initialize(TransactionHeaderSettings);

                                await TerminalNetworkClient
                                    .SendRequest(confirmRequest)
                                    .ConfigureAwait(false);
                            }

                            // Reads whichever response was kept last: the first reply when the
                            // flag was cleared, otherwise the final reply.
                            SetTerminalResultResponseCodeAndMessage(terminalResult, responseContainer.Response);
                        })
                        .ConfigureAwait(false);

                    TerminalNetworkClient.CloseConnection();
                })
                .ConfigureAwait(false);

            return terminalResult;
        }

        public override Task<ReversalTerminalResult> ProcessReversal(IReversalTerminalData reversalTerminalData)
        {
            throw new NotImplementedException();
        }

        public override Task<CompletionOfPreauthorizationTerminalResult> ProcessCompletionOfPreauthorization(
            ICompletionOfPreauthorizationTerminalData completionOfPreauthorizationTerminalData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps a three-digit code string to its resource message; any code not listed, including
        /// null, returns an empty string.
        /// </summary>
        protected override string GetTerminalResponseMessage(TerminalResponse terminalResponse)
        {
            switch (terminalResponse.ResponseCode)
            {
                case "050":
                    return YomaniKbErrors.Err050;
                case "051":
                    return YomaniKbErrors.Err051;
                case "053":
                    return YomaniKbErrors.Err053;
                case "055":
                    return YomaniKbErrors.Err055;
                case "056":
                    return YomaniKbErrors.Err056;
                case "060":
                    return YomaniKbErrors.Err060;
                case "061":
                    return YomaniKbErrors.Err061;
                case "062":
                    return YomaniKbErrors.Err062;
                case "063":
                    return YomaniKbErrors.Err063;
                case "070":
                    return YomaniKbErrors.Err070;
                case "071":
                    return YomaniKbErrors.Err071;
                case "100":
                    return YomaniKbErrors.Err100;
                case "101":
                    return YomaniKbErrors.Err101;
                case "103":
                    return YomaniKbErrors.Err103;
                case "106":
                    return YomaniKbErrors.Err106;
                case "107":
                    return YomaniKbErrors.Err107;
                case "108":
                    return YomaniKbErrors.Err108;
                default:
                    return string.Empty;
            }
        }
        
        public override async Task<TestTerminalResult> TestConnection()
        {
            // Starts as a failure, so only a reply that passes the check below marks the test as
            // successful.
            var terminalResult = new TestTerminalResult { Success = false };

            await TerminalNetworkClient
                .ProcessClientJob(async () =>
                {
                    await TerminalNetworkClient
                        .Connect()
                        .ConfigureAwait(false);

                    await TerminalNetworkClient
                        .ProcessNetworkStream(async () =>
                        {
                            var getAppInfoRequest = new GetAppInfoRequest();
                            // Asks the terminal for its application info; the request is built
                            // only from the header settings.
                            getAppInfoRequest.Initialize(TransactionHeaderSettings);

                            if (!await TerminalNetworkClient
                                .SendRequest(getAppInfoRequest)
                                .ConfigureAwait(false))
                            {
                                throw new TerminalException(Strings.SendRequestFailed);
                            }

                            var responseContainer = await TerminalNetworkClient
                                .ReceiveResponse()
                                .ConfigureAwait(false);

                            // Unlike the purchase path, a null Response is tolerated here through
                            // the null-conditional operators and simply leaves the result as a
                            // failure.
                            if (responseContainer.Response?.Data != null &&
                                responseContainer.Response?.Header != null)
                            {
                                SetSuccessTerminalResult(terminalResult);
                            }
                            // The timeout flag is copied whatever the outcome, so a caller can
                            // tell a silent terminal from one that answered without data.
                            terminalResult.Timeouted = responseContainer.Timeouted;
                        })
                        .ConfigureAwait(false);

                    TerminalNetworkClient.CloseConnection();
                })
                .ConfigureAwait(false);
            
            return terminalResult;
        }

        /// <summary>
        /// Reports which terminal type this client serves.
        /// </summary>
        protected override PaymentTerminalTypeEnum PaymentTerminalType => PaymentTerminalTypeEnum.YomaniKb;
    }
}
