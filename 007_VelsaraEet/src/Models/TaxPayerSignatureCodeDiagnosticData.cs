namespace Velsara.Eet.Models {
	/// <summary>
	/// The plain text that was signed to give the signature code.
	/// </summary>
	public class TaxPayerSignatureCodeDiagnosticData {
		public string PlainText { get; set; }
	}
}
