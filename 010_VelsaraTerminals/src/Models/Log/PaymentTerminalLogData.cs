/*
 * Log entry for terminal communication. Each instance gets a new Guid and the local application
 * time at construction, and both are read-only. Terminal time, direction, terminal type,
 * communication type and message are set afterwards.
 */
using Velsara.Terminals.Enums;
using Velsara.Terminals.Interfaces.Log;
using System;

namespace Velsara.Terminals.Models.Log
{
  internal class PaymentTerminalLogData : IPaymentTerminalLogData
  {
    #region Public properties

    public Guid Id { get; }

    public DateTimeOffset AppTimestamp { get; }

    public DateTimeOffset? TerminalTimestamp { get; set; }

    public CommunicationDirectionEnum CommunicationDirection { get; set; }

    public PaymentTerminalTypeEnum PaymentTerminalType { get; set; }

    public CommunicationTypeEnum CommunicationType { get; set; }

    public string Message { get; set; }

    #endregion

    #region Constructor

    public PaymentTerminalLogData()
    {
      Id = Guid.NewGuid();
      AppTimestamp = DateTimeOffset.Now;
    }

    #endregion
  }
}
