/*
 * Company-database row linking a payment method to a bank account by their Guid ids, both marked
 * NotNull, with an optional centre number.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.PaymentMethodAccounting)]
    public class PaymentMethodAccounting : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        public bool IsDeleted { get; set; }

        [NotNull]
        public Guid PaymentMethodId { get; set; }

        [NotNull]
        public Guid BankAccountId { get; set; }

        public int? Centre { get; set; }
    }
}
