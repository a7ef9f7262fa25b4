/*
 * Stores one payment terminal log message in the company database: direction, terminal type,
 * communication type, text and two timestamps. AutoMapper can map it from IPaymentTerminalLogData.
 */
using AutoMapper;
using ralsaLio.Database;
using ralsaLio.Database.Attributes;
using SQLite;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Log;
using System;

namespace ralsaLio.Models
{
    [AutoMap(typeof(Velsara.Terminals.Interfaces.Log.IPaymentTerminalLogData))]
    [CompanyDatabase]
    [Table(Tables.PaymentTerminalLogMessage)]
    public class PaymentTerminalLogMessage : EntityBase
    {
        private DateTimeOffset appTimestamp;
        /// <summary>
        /// Each setter passes the assigned value through GetLocalTimeFromUtcDatabaseTime. The
        /// backing field therefore holds the converted value, whether the setter is called by the
        /// database layer, by AutoMapper or by code.
        /// </summary>
        public DateTimeOffset AppTimestamp { get => appTimestamp; set => appTimestamp = GetLocalTimeFromUtcDatabaseTime(value); }

        private DateTimeOffset? terminalTimestamp;
        public DateTimeOffset? TerminalTimestamp { get => terminalTimestamp; set => terminalTimestamp = GetLocalTimeFromUtcDatabaseTime(value); }

        public CommunicationDirectionEnum CommunicationDirection { get; set; }

        public PaymentTerminalTypeEnum PaymentTerminalType { get; set; }

        public CommunicationTypeEnum CommunicationType { get; set; }

        public string Message { get; set; }
    }
}
