using System;

namespace Velsara.Eet.Models {
	/// <summary>
	/// What the app shows and checks of the chosen EET certificate.
	/// </summary>
	public class CertificateInfo {
		public bool IsChosen { get; set; }
		public string CertificateAlias { get; set; }
		public string Label { get; set; }
		public string Thumbprint { get; set; }
		public DateTime ValidFrom { get; set; }
		public DateTime ValidTo { get; set; }
	}
}
