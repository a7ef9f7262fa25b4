/*
 * Checks framing and parsing for the payment terminal's B protocol. PaymentRequest builds a
 * purchase request, and ResponseFrame builds a response frame: STX, a 36-character header, fields
 * each led by 0x1C, then ETX. The tests check the request's header layout, length and CRC. They
 * also check how responses are typed by message number, matched to their request by amount and
 * transaction type, and rejected when malformed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velsara.Terminals.Constants;
using Velsara.Terminals.Exceptions;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Requests;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Models.TerminalData;
using Velsara.Terminals.Utils;
using Xunit;

namespace ralsaLio.Tests.Terminals
{
    public class BProtocolFrameTests
    {
        /// <summary>
        /// Message number '0' and ERC identification "42" appear in the request header, which
        /// starts "B0" followed by "0100000042".
        /// </summary>
        private static NormalPurchaseRequest PaymentRequest(decimal amount, bool useDefaultCrc)
        {
            var request = new NormalPurchaseRequest();
            request.Initialize(new TransactionHeaderSettings { MessageNumber = '0', ErcIdentification = "42", UseDefaultCrc = useDefaultCrc },
                new PaymentTerminalData { TotalAmount = amount });
            return request;
        }

        /// <summary>
        /// STX, a 36-character header with the given message number, the fields, ETX; the header
        /// carries the data length and the data's CRC16.
        /// </summary>
        private static byte[] ResponseFrame(char messageNumber, params string[] fields)
        {
            // Each field is prefixed with the 0x1C separator. For "T00", "B100" and "R000" this
            // gives 4 + 5 + 5 = 14 bytes.
            var data = Encoding.ASCII.GetBytes(string.Concat(fields.Select(f => "\u001c" + f)));
            // The header has 36 characters: 'B', the message number, 10 fixed characters, a
            // 12-digit timestamp, "0000", the data length in 4 hex digits and the 4-character CRC.
            // For 14 data bytes the length is "000E".
            var header = $"B{messageNumber}0100000042{DateTime.Now:yyMMddHHmmss}0000{data.Length:X4}{Crc16.CalculateCrc(data)}";
            // STX (0x02) opens the frame and ETX (0x03) closes it.
            return new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(header)).Concat(data).Concat(new byte[] { 0x03 }).ToArray();
        }

        [Theory]
        [InlineData("D", "0840")]
        public void Crc16FillsTheFourCharacterField(string data, string crc)
        {
            // The CRC is returned as a four-character string that fits the header field.
            Assert.Equal(crc, Crc16.CalculateCrc(Encoding.ASCII.GetBytes(data)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PaymentRequestIsFramedWithHeaderFieldsAndCrc(bool useDefaultCrc)
        {
            // 1234,5 is sent in hundredths as the field "B123450".
            var frame = PaymentRequest(1234.5m, useDefaultCrc).MessageData;

            Assert.Equal(0x02, frame[0]);
            Assert.Equal(0x03, frame[frame.Length - 1]);
            var header = Encoding.ASCII.GetString(frame, 1, 36);
            // Skipping 37 bytes drops STX and the header; taking Length − 38 also drops ETX.
            var data = frame.Skip(37).Take(frame.Length - 38).ToArray();
            Assert.Equal("\u001cT00\u001cB123450\u001cI203", Encoding.ASCII.GetString(data));
            Assert.StartsWith("B00100000042", header);
            // The length occupies header characters 28–31, after 'B', the message number, 10 fixed
            // characters, the timestamp and "0000".
            Assert.Equal(data.Length.ToString("X4"), header.Substring(28, 4));
            // With UseDefaultCrc, the CRC field holds the fixed "A5A5" instead of the computed
            // value.
            Assert.Equal(useDefaultCrc ? "A5A5" : Crc16.CalculateCrc(data), header.Substring(32, 4));
        }

        [Theory]
        [InlineData("R000", true, false)]
        [InlineData("R100", true, true)]
        [InlineData("R051", false, false)]
        public void PaymentResultIsParsedAndMatchedToItsRequest(string responseCode, bool success, bool partial)
        {
            // Message number '2' makes this a transaction result.
            var response = new TerminalResponse(ResponseFrame('2', "T00", "B123450", responseCode, "FAB12CD", "P************4321", "i001002003"));

            Assert.Equal(ResponseTypeEnum.TransactionResult, response.Type);
            Assert.Equal(success, response.Success);
            Assert.Equal(partial, response.IsPartialApprovement);
            // ResponseCode is the field without its leading 'R'.
            Assert.Equal(responseCode.Substring(1), response.ResponseCode);
            // A match needs the same amount (1234,5 and not 1234) and the same transaction type.
            Assert.True(PaymentRequest(1234.5m, false).MatchWithResponse(response, TransactionTypeEnum.NormalPurchase));
            Assert.False(PaymentRequest(1234m, false).MatchWithResponse(response, TransactionTypeEnum.NormalPurchase));
            Assert.False(PaymentRequest(1234.5m, false).MatchWithResponse(response, TransactionTypeEnum.Reversal));
        }

        [Fact]
        public void HeaderOnlyFrameIsAnAcknowledgement()
        {
            // No fields at all: the data and the success flag stay null.
            var response = new TerminalResponse(ResponseFrame('0'));

            Assert.Equal(ResponseTypeEnum.ActivityConfirmation, response.Type);
            Assert.Null(response.Data);
            Assert.Null(response.Success);
        }

        public static IEnumerable<object[]> CorruptedFrames()
        {
            // Four malformed frames: no ETX, no STX, empty, and message number '7'.
            var frame = ResponseFrame('2', "T00", "B100", "R000");
            yield return new object[] { frame.Take(frame.Length - 1).ToArray() };
            yield return new object[] { frame.Skip(1).ToArray() };
            yield return new object[] { new byte[0] };
            yield return new object[] { ResponseFrame('7', "T00", "R000") };
        }

        [Theory]
        [MemberData(nameof(CorruptedFrames))]
        public void CorruptedFrameIsRejected(byte[] frame)
        {
            Assert.Throws<TerminalException>(() => new TerminalResponse(frame));
        }
    }
}
