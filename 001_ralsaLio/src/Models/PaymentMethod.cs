/*
 * Company-database row describing a payment method: its payment type, where it may be used,
 * optional foreign currency, ticket value, rate and amount, and an optional EET flag.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Models.Interfaces;
using SQLite;
using System.Collections.Generic;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.PaymentMethod)]
    public class PaymentMethod : EntityBase, IPhSync, Helpers.IPaymentMethodEetFlag, IPaymentMethodIdentifier
    {
        public int PhId { get; set; }

        [MaxLength(20)]
        public string Name { get; set; }

        [MaxLength(255)]
        public string Text { get; set; }

        public bool CashDefault { get; set; }

        public PaymentType PaymentType { get; set; }

        public bool UseInSales { get; set; }

        public bool UseInOtherAgendas { get; set; }

		public int? ForeignCurrencyId { get; set; }

        public decimal? TicketValue { get; set; }

        public decimal? Rate { get; set; }

        public decimal? Amount { get; set; }

        public bool? RateAutomaticaly { get; set; }

        public bool? Eet { get; set; }

        /// <summary>
        /// Marked Ignore, so this list is never read from or written to the table. After a load it
        /// is the empty list created by the constructor until the caller fills it.
        /// </summary>
        [Ignore]
        public List<Helpers.PaymentMethodAccountingHelper> PaymentMethodAccountings { get; set; }

        public bool IsDeleted { get; set; }

		/// <summary>
		/// Creating the list here means code can add to PaymentMethodAccountings without a null
		/// check.
		/// </summary>
		public PaymentMethod()
        {
            PaymentMethodAccountings = new List<Helpers.PaymentMethodAccountingHelper>();
        }
    }
}
