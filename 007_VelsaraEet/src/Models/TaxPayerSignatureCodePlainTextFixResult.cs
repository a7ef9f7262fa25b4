/*
 * Result of the duplicate-signature check; the fixed fields are set only when WasFixApplied is
 * true.
 */
namespace Velsara.Eet.Models {
	public class TaxPayerSignatureCodePlainTextFixResult {
		public bool WasFixApplied { get; set; }
		public TaxPayerSignatureCodeItemStringData FixedTaxPayerSignatureCodeItemStringData { get; set; }
		public SaleIntegrityCodes FixedSaleIntegrityCodes { get; set; }
	}
}
