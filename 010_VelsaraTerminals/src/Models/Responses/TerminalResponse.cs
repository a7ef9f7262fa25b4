/*
 * Parses a raw B-protocol reply frame. The constructor checks the begin and end bytes, strips
 * them, reads the first 36 bytes as the header and any remaining bytes as the data part. The
 * header's message number sets the response type, and the data's response-code and server-message
 * fields set the outcome and the text. The parameterless constructor leaves every value unset.
 */
using System;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Exceptions;
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Log;

namespace Velsara.Terminals.Models.Responses
{
    internal class TerminalResponse : ILoggableResponse
    {
        private const string SuccessResponseCode = "00";
        private const string PartialApprovementResponseCode = "10";

        private byte[] RawResponse { get; }
        private byte[] RawHeader { get; }
        private byte[] RawData { get; }

        internal ResponseHeader Header { get; set; }
        internal ResponseData Data { get; private set; }

        internal ResponseTypeEnum Type { get; set; }
        /// <summary>
        /// Null when there is no data part or no response-code field, meaning no outcome was
        /// reported.
        /// </summary>
        internal bool? Success { get; set; }
        internal bool IsPartialApprovement { get; private set; }
        internal string ResponseCode { get; set; }
        internal string ServerResponse { get; set; }

        private string RawResponseAsAsciiText { get; }

        internal TerminalResponse()
        {

        }

        internal TerminalResponse(byte[] responseBuffer)
        {
            if (responseBuffer.Length == 0 ||
                responseBuffer[0] != TerminalConstants.MessageBegin ||
                responseBuffer.Last() != TerminalConstants.MessageEnd)
            {
                throw new TerminalException("Invalid response content!");
            }

            RawResponseAsAsciiText = responseBuffer.ToAsciiString();
            // Strips the begin and end bytes: a 40-byte buffer leaves 38 bytes, the first 36 being
            // the header and the last 2 the data part.
            RawResponse = responseBuffer.SubArray(1, responseBuffer.Length - 2);
            RawHeader = RawResponse.SubArray(0, 36);
            ParseHeader(RawHeader);
            SetResponseType(Header);

            if (RawResponse.Length > 36)
            {
                RawData = RawResponse.SubArray(36, RawResponse.Length - 36);
                ParseData(RawData);
            }
        }

        private void ParseHeader(byte[] rawHeader)
        {
            Header = new ResponseHeader(rawHeader);
        }

        private void ParseData(byte[] rawData)
        {
            Data = new ResponseData(rawData);

            // Without a response-code field, Success stays null and the server message is not
            // read.
            var responseCodeField = Data.DataFields.FirstOrDefault(i => i is ResponseCodeField) as ResponseCodeField;
            if (responseCodeField == null) { return; }

            ResponseCode = responseCodeField.ResponseCode;

            // The code's prefix decides the outcome: "00" is success, "10" is success with partial
            // approval, and anything else is failure.
            if (ResponseCode.StartsWith(SuccessResponseCode))
            {
                Success = true;
            }
            else if (ResponseCode.StartsWith(PartialApprovementResponseCode))
            {
                Success = true;
                IsPartialApprovement = true;
            }
            else
            {
                Success = false;
            }

            var serverMessageField = Data.DataFields.FirstOrDefault(i => i is ServerMessageField) as ServerMessageField;
            if (serverMessageField == null) { return; }

            // Codes beginning with a minus sign take the Latin-2 form of the message; all other
            // codes take the plain form.
            ServerResponse = ResponseCode.StartsWith("-") ? serverMessageField.ServerMessageLatin2 : serverMessageField.ServerMessage;
        }

        private void SetResponseType(ResponseHeader header)
        {
            // Message number '0' is an activity confirmation and '2' a transaction result; any
            // other value rejects the whole response.
            switch (header.MessageNumber)
            {
                case '0': Type = ResponseTypeEnum.ActivityConfirmation; break;
                case '2': Type = ResponseTypeEnum.TransactionResult; break;
                default: throw new TerminalException("Unknown response type!");
            }
        }

        string ILoggableMessage.Message => RawResponseAsAsciiText;
        CommunicationDirectionEnum ILoggableMessage.CommunicationDirection => CommunicationDirectionEnum.Received;
        DateTimeOffset? ILoggableResponse.TerminalTimestamp => Header.TransactionTime;
    }
}
