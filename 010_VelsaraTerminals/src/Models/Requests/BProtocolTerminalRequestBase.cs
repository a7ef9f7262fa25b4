/*
 * Builds the framed byte message for a B-protocol request: a begin byte, the ASCII header, the
 * subclass's data part and an end byte. Initialize must run before MessageData is first read,
 * because framing uses the header. The framed bytes are built once, cached, and reused as the
 * logged text.
 */
using System.Collections.Generic;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Interfaces.Log;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Log;

namespace Velsara.Terminals.Models.Requests
{
    internal abstract class BProtocolTerminalRequestBase : IBProtocolTerminalRequest
    {
        private byte[] messageData;

        protected abstract byte[] GetData();

        public TransactionRequestHeader Header { get; private set; }

        public byte[] MessageData => messageData ?? (messageData = GetMessageData());

        internal void Initialize(TransactionHeaderSettings transactionHeaderSettings)
        {
            Header = new TransactionRequestHeader(transactionHeaderSettings);
        }

        private byte[] GetMessageData()
        {
            var result = new List<byte>()
            {
                TerminalConstants.MessageBegin
            };

            var data = GetData();
            // The data length and CRC are set before the header is serialized below, so the
            // header's ASCII form carries both.
            Header.SetDataPartLength(data.Length);
            Header.SetCrc(data);

            result.AddRange(Header.ToAsciiBytes());
            result.AddRange(data);
            result.Add(TerminalConstants.MessageEnd);

            return result.ToArray();
        }

        string ILoggableMessage.Message => MessageData.ToAsciiString();
        CommunicationDirectionEnum ILoggableMessage.CommunicationDirection => CommunicationDirectionEnum.Sent;
    }
}
