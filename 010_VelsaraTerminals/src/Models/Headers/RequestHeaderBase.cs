/*
 * Fills header fields for outgoing messages: protocol id B, version 01, the formatted ERC
 * identification, the current local time and flag 0000. The data length and CRC are set afterwards
 * from the serialized data part.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Utils;
using System;

namespace Velsara.Terminals.Models.Headers
{
  internal class RequestHeaderBase : MessageHeaderBase
  {
    #region Private properties

    private TransactionHeaderSettings TransactionHeaderSettings { get; set; }

    #endregion

    #region Constructor

    internal RequestHeaderBase(TransactionHeaderSettings transactionHeaderSettings)
    {
      TransactionHeaderSettings = transactionHeaderSettings;
      ProtocolId = 'B';
      ProtocolVersion = "01";
      TerminalId = TerminalUtils.ErcIdentificationFormatter(transactionHeaderSettings.ErcIdentification);
      TransactionTime = DateTime.Now;
      Flag = "0000";
    }

    #endregion

    #region Internal methods

    internal virtual void SetDataPartLength(int dataPartLength)
    {
      DataPartLength = dataPartLength;
    }

    internal void SetCrc(byte[] dataPart)
    {
      // An empty data part, or settings that ask for the default, gives the fixed CRC A5A5 instead
      // of a computed CRC16.
      Crc = dataPart.Length != 0 && !TransactionHeaderSettings.UseDefaultCrc ?  Crc16.CalculateCrc(dataPart) : "A5A5";
    }

    #endregion
  }
}
