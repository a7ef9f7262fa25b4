/*
 * Holds the header fields shared by requests and responses and renders them as one ASCII string in
 * fixed order. The order is protocol id, message number, version, terminal id, a twelve-digit
 * timestamp, flag, the data length in hex and the CRC.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Extensions;
using Velsara.Terminals.Models.Datas;
using System;

namespace Velsara.Terminals.Models.Headers
{
  internal abstract class MessageHeaderBase
  {
    #region Const

    protected const string TransactionTimeFormat = "yyMMddHHmmss";
    protected const char DataPartLengthLeftPadChar = '0';

    #endregion

    #region Internal properties

    internal char ProtocolId { get; set; }

    internal char MessageNumber { get; set; }

    internal string ProtocolType => new String(new char[] { ProtocolId, MessageNumber });

    internal string ProtocolVersion { get; set; }

    internal string TerminalId { get; set; }

    internal DateTime TransactionTime { get; set; }

    internal string Flag { get; set; }

    internal int DataPartLength { get; set; }

    /// <summary>
    /// Uppercase hex with no padding: 300 gives 12C, which ToString pads to 012C. PadLeft never
    /// truncates, so a length over 65535 makes the header longer.
    /// </summary>
    internal string DataPartLengthStr => DataPartLength.ToString("X");

    internal string Crc { get; set; }

    #endregion

    #region Public methods

    public override string ToString()
    {
      return ProtocolType +
             ProtocolVersion +
             TerminalId +
             TransactionTime.ToString(TransactionTimeFormat) +
             Flag +
             DataPartLengthStr.PadLeft(4, '0') +
             Crc;
    }

    internal byte[] ToAsciiBytes()
    {
      return ToString().ToAsciiBytes();
    }

    #endregion
  }
}
