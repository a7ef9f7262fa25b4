namespace Velsara.Eet.Models {
	/// <summary>
	/// The taxpayer's signature code (PKP, base64) and security code (BKP, hex groups) of a sale.
	/// </summary>
	public class SaleIntegrityCodes {
		public string TaxPayerSignatureCode { get; set; }
		public string TaxPayerSecurityCode { get; set; }
		public TaxPayerSignatureCodeDiagnosticData DiagnosticData { get; set; }
	}
}
