/*
 * Stores a bank account row in the company database, with a length limit on several text columns
 * and PhId and IsDeleted fields for Ph synchronisation.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;

namespace ralsaLio.Models
{
	[CompanyDatabase]
	[Table("BankAccount")]
	public class BankAccount : EntityBase, IPhSync
	{
		private DateTime? cancelledDate;

		public int PhId { get; set; }

		public bool IsDeleted { get; set; }

		[MaxLength(4), NotNull]
		public string ShortName { get; set; }

		[MaxLength(100)]
		public string Name { get; set; }

		[MaxLength(34), NotNull]
		public string AccountNumber { get; set; }

		[MaxLength(11), NotNull]
		public string BankCode { get; set; }

		[MaxLength(34)]
		public string Iban { get; set; }

		[MaxLength(30)]
		public string Swift { get; set; }

		public string PaymentTerminal { get; set; }

		public DateTime? CancelledDate
		{
			get { return cancelledDate; }
			set
			{
				// Only the date part is kept, so any time of day is stored as midnight; null stays
				// null.
				cancelledDate = value?.Date;
			}
		}
	}
}
