namespace Velsara.Eet.Models {
	/// <summary>
	/// Accepted sale: the header with the acceptance date and the confirmation with the FIK.
	/// </summary>
	public class SaleRegistrationSuccessResponse : SaleRegistrationResponse {
		public override bool IsOk => true;
		public SaleRegistrationResponseHeader Header { get; set; }
		public SaleRegistrationConfirmation Confirmation { get; set; }
	}
}
