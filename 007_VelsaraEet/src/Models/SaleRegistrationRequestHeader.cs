using System;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Header of a sale registration (Hlavicka).
	/// </summary>
	public class SaleRegistrationRequestHeader {
		public Guid MessageId { get; set; }
		public DateTimeOffset SendingDate { get; set; }
		public bool IsFirstSending { get; set; }
		public bool? IsVerificationSendingMode { get; set; }
	}
}
