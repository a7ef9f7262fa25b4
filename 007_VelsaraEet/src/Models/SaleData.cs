/*
 * Holds one sale's registration data: identification fields, the sale time and mode, the total and
 * optional partial amounts. EetXmlSerializer turns each nullable amount into an attribute of the
 * Data element, and a null amount gives no attribute.
 */
using System;
using Velsara.Eet.Constants;

namespace Velsara.Eet.Models {
	/// <summary>
	/// Data of a registered sale (Data); null amounts are left out of the message.
	/// </summary>
	public class SaleData {
		/// <summary>
		/// EetXmlSerializer writes these identification fields and the sale date from
		/// TaxPayerSignatureCodeItemStringData instead, so that the message carries the signed
		/// text.
		/// </summary>
		public string TaxIdentificationNumber { get; set; }
		public int BusinessPremisesId { get; set; }
		public string CashRegisterId { get; set; }
		public string ReceiptSerialNumber { get; set; }
		public DateTimeOffset SaleDate { get; set; }
		public SaleMode SaleMode { get; set; }
		public decimal SaleTotalAmount { get; set; }
		public decimal? BasicVatRateTotalTaxBase { get; set; }
		public decimal? BasicVatRateTotalVat { get; set; }
		public decimal? FirstReducedVatRateTotalTaxBase { get; set; }
		public decimal? FirstReducedVatRateTotalVat { get; set; }
		public decimal? SecondReducedVatRateTotalTaxBase { get; set; }
		public decimal? SecondReducedVatRateTotalVat { get; set; }
		public decimal? IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		public decimal? SubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		public decimal? UsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }
		public decimal? UsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }
		public decimal? UsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }
		public decimal? TaxFreeTaxBaseTotalAmount { get; set; }
	}
}
