/*
 * Text forms of the six sale fields the signature code is generated from; the amount is
 * two-decimal invariant text.
 */
namespace Velsara.Eet.Models {
	public class TaxPayerSignatureCodeItemStringData {
		public string TaxIdentificationNumber { get; set; }
		public string BusinessPremisesId { get; set; }
		public string CashRegisterId { get; set; }
		public string ReceiptSerialNumber { get; set; }
		public string SaleDate { get; set; }
		public string SaleTotalAmount { get; set; }
	}
}
