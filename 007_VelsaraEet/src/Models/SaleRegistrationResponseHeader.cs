using System;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Header of an accepted sale's answer (dat_prij).
	/// </summary>
	public class SaleRegistrationResponseHeader {
		public DateTimeOffset MessageAcceptanceDate { get; set; }
	}
}
