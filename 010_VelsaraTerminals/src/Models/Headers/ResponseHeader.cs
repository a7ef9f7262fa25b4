/*
 * Parses a received header by reading fixed-width ASCII slices in order: 1, 1, 2, 8, 12, 4, 4 and
 * 4 characters, 36 in all, with the data length read as hex.
 */
using System;
using System.Globalization;
using Velsara.Common.Extensions;
using Velsara.Terminals.Extensions;

namespace Velsara.Terminals.Models.Headers
{
  internal class ResponseHeader : MessageHeaderBase
  {
    internal ResponseHeader(byte[] data)
    {
      var posStart = 0;

      ProtocolId = data.SubArray(posStart, 1).ToAsciiString()[0];
      posStart++;

      MessageNumber = data.SubArray(posStart, 1).ToAsciiString()[0];
      posStart++;

      ProtocolVersion = data.SubArray(posStart, 2).ToAsciiString();
      posStart += 2;

      TerminalId = data.SubArray(posStart, 8).ToAsciiString();
      posStart += 8;

      var transcationTimeStr = data.SubArray(posStart, 12).ToAsciiString();
      posStart += 12;
      // A timestamp that fails to parse leaves TransactionTime at DateTime.MinValue instead of
      // throwing.
      DateTime.TryParseExact(transcationTimeStr, TransactionTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime transactionTime);
      TransactionTime = transactionTime;

      Flag = data.SubArray(posStart, 4).ToAsciiString();
      posStart += 4;

      var hexDataPartLength = data.SubArray(posStart, 4).ToAsciiString();
      // Leading zeros are stripped before the hex parse, so 012C gives 300; an all-zero or invalid
      // value leaves DataPartLength at 0.
      int.TryParse(hexDataPartLength.TrimStart(DataPartLengthLeftPadChar), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int dataPartLength);
      DataPartLength = dataPartLength;
      posStart += 4;

      Crc = data.SubArray(posStart, 4).ToAsciiString();
    }
  }
}
