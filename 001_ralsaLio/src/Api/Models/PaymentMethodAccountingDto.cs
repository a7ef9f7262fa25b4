namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// Ties a payment type to the bank account it is booked to, optionally for one centre only.
    /// </summary>
    public class PaymentMethodAccountingDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public Guid PaymentTypeGuid { get; set; }

        public Guid BankAccountGuid { get; set; }

        public Guid? CentreGuid { get; set; }
    }
}
