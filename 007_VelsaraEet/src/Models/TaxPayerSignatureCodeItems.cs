using System;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Sale fields that the taxpayer's signature code (PKP) is computed from.
	/// </summary>
	public class TaxPayerSignatureCodeItems {
		public string TaxIdentificationNumber { get; set; }
		public int BusinessPremisesId { get; set; }
		public string CashRegisterId { get; set; }
		public string ReceiptSerialNumber { get; set; }
		public decimal SaleTotalAmount { get; set; }
		public DateTimeOffset SaleDate { get; set; }
	}
}
