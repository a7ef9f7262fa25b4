namespace ralsaLio.Api.Models
{
    using System;
    using Velsara.Terminals.Enums;

    /// <summary>
    /// One payment of a sale voucher. Order numbers the payments of a voucher from 1; amounts are
    /// in the payment's currency, ReceivedAmountInHomeCurrency in the home currency.
    /// </summary>
    public class DocumentPaymentDto
    {
        public Guid Guid { get; set; }

        public Guid SaleVoucherGuid { get; set; }

        public Guid? PaymentTypeGuid { get; set; }

        public Guid? BankAccountGuid { get; set; }

        public decimal ReceivedAmount { get; set; }

        public decimal ReceivedAmountInHomeCurrency { get; set; }

        public decimal? ExchangeRate { get; set; }

        public int? ExchangeRateQuantity { get; set; }

        public string VariableSymbol { get; set; }

        public PaymentTerminalStatusEnum PaymentTerminalStatus { get; set; }

        public decimal? TicketValue { get; set; }

        public string Note { get; set; }

        public int Order { get; set; }
    }
}
