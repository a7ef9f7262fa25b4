namespace ralsaLio.Api.Models
{
    using System;
    using Velsara.Terminals.Enums;

    /// <summary>
    /// A bank account of the company. Name is the short name and BankName the full one;
    /// PaymentTerminalType is set only for an account that a payment terminal pays to.
    /// </summary>
    public class BankAccountDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string BankName { get; set; }

        public string AccountNo { get; set; }

        public string BankCode { get; set; }

        public string IBAN { get; set; }

        public string SWIFT { get; set; }

        public DateTime? CancelationDate { get; set; }

        public PaymentTerminalTypeEnum? PaymentTerminalType { get; set; }
    }
}
