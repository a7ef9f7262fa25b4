namespace Velsara.Eet.Models {
	/// <summary>
	/// Confirmation of an accepted sale (Potvrzeni) with its fiscal identification code (FIK).
	/// </summary>
	public class SaleRegistrationConfirmation {
		public string FiscalIdentificationCode { get; set; }
	}
}
