namespace Velsara.Eet.Models {
	/// <summary>
	/// A sale to register; RequestXml holds the signed message once it has been built.
	/// </summary>
	public class SaleRegistrationRequest {
		public SaleRegistrationRequestHeader Header { get; set; }
		public SaleData SaleData { get; set; }
		public SaleIntegrityCodes IntegrityCodes { get; set; }
		public TaxPayerSignatureCodeItemStringData TaxPayerSignatureCodeItemStringData { get; set; }
		public string RequestXml { get; set; }
	}
}
