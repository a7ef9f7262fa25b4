namespace Velsara.Eet.Models {
	/// <summary>
	/// Generated codes together with the strings they were generated from.
	/// </summary>
	public class SaleIntegrityCodesResult {
		public TaxPayerSignatureCodeItemStringData TaxPayerSignatureCodeItemStringData { get; set; }
		public SaleIntegrityCodes IntegrityCodes { get; set; }
	}
}
