using Velsara.Eet.Constants;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Error of a refused sale (Chyba): its code (kod) and text.
	/// </summary>
	public class SaleRegistrationError {
		public ErrorType ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
	}
}
