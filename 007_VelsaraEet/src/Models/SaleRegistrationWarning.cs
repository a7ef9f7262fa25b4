namespace Velsara.Eet.Models {
	/// <summary>
	/// Warning of the EET service (Varovani): its code (kod_varov) and text.
	/// </summary>
	public class SaleRegistrationWarning {
		public int WarningCode { get; set; }
		public string WarningMessage { get; set; }
	}
}
