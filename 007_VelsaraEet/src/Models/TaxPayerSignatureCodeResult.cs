/*
 * A signature code paired with diagnostic data whose PlainText the duplicate check reuses.
 */
namespace Velsara.Eet.Models {
	public class TaxPayerSignatureCodeResult {
		public string TaxPayerSignatureCode { get; set; }
		public TaxPayerSignatureCodeDiagnosticData DiagnosticData { get; set; }
	}
}
