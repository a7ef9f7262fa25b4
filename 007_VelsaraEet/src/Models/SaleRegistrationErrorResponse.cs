namespace Velsara.Eet.Models {
	/// <summary>
	/// Refused sale (Chyba); code 0 is the answer to a message sent in verification mode.
	/// </summary>
	public class SaleRegistrationErrorResponse : SaleRegistrationResponse {
		public override bool IsOk => false;
		public SaleRegistrationError Error { get; set; }
	}
}
