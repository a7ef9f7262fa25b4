using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Velsara.Eet.Clients;
using Velsara.Eet.Models;

namespace Velsara.Eet.Security {
	/// <summary>
	/// Makes the taxpayer's signature code (PKP) and security code (BKP) as the EET standard
	/// defines them.
	/// </summary>
	public class EetSecurityCodeGenerator {
		private readonly ISigner signer;

		public EetSecurityCodeGenerator(ISigner signer, EetConfiguration configuration) {
			this.signer = signer;
		}

		/// <summary>
		/// Signs DIC|provozovna|pokladna|porad_cis|dat_trzby|celk_trzba.
		/// </summary>
		public TaxPayerSignatureCodeResult GenerateTaxPayerSignatureCode(TaxPayerSignatureCodeItemStringData itemStringData) {
			string plainText = string.Join("|",
				itemStringData.TaxIdentificationNumber,
				itemStringData.BusinessPremisesId,
				itemStringData.CashRegisterId,
				itemStringData.ReceiptSerialNumber,
				itemStringData.SaleDate,
				itemStringData.SaleTotalAmount);
			return GenerateTaxPayerSignatureCode(plainText);
		}

		/// <summary>
		/// PKP is the base64 RSA-SHA256 signature of the UTF-8 plain text.
		/// </summary>
		public TaxPayerSignatureCodeResult GenerateTaxPayerSignatureCode(string plainText) {
			byte[] signature = signer.Sign(Encoding.UTF8.GetBytes(plainText));
			return new TaxPayerSignatureCodeResult {
				TaxPayerSignatureCode = Convert.ToBase64String(signature),
				DiagnosticData = new TaxPayerSignatureCodeDiagnosticData { PlainText = plainText },
			};
		}

		/// <summary>
		/// BKP is the SHA-1 digest of the PKP bytes: 40 hex digits in 5 groups of 8 joined by '-'.
		/// </summary>
		public string GenerateTaxPayerSecurityCode(string taxPayerSignatureCode) {
			byte[] digest;
			using (SHA1 sha1 = SHA1.Create()) {
				digest = sha1.ComputeHash(Convert.FromBase64String(taxPayerSignatureCode));
			}
			string hex = string.Concat(digest.Select(b => b.ToString("X2")));
			return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
		}
	}
}
