using System.Collections.Generic;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Answer of the EET service: a confirmation (SaleRegistrationSuccessResponse) or an error
	/// (SaleRegistrationErrorResponse), with the warnings either may carry.
	/// </summary>
	public abstract class SaleRegistrationResponse {
		public abstract bool IsOk { get; }
		public List<SaleRegistrationWarning> Warnings { get; set; } = new List<SaleRegistrationWarning>();
		public string ResponseXml { get; set; }

		public SaleRegistrationSuccessResponse AsSuccess() {
			return (SaleRegistrationSuccessResponse)this;
		}

		public SaleRegistrationErrorResponse AsError() {
			return (SaleRegistrationErrorResponse)this;
		}
	}
}
