/*
 * Plain container of non-nullable decimal sums, one for each amount of IEetSaleAmounts, so every
 * amount stays zero until set.
 */
namespace Velsara.Eet.Models {
	/// <summary>
	/// Sums of a document's items by VAT rate and EET item type, before zero amounts become null.
	/// </summary>
	public class SaleAmountsCalculationResult {
		public decimal SaleTotalAmount { get; set; }
		/// <summary>
		/// Each VAT rate has a pair of sums, the tax base and the VAT, kept separately.
		/// </summary>
		public decimal BasicVatRateTotalTaxBase { get; set; }
		public decimal BasicVatRateTotalVat { get; set; }
		public decimal FirstReducedVatRateTotalTaxBase { get; set; }
		public decimal FirstReducedVatRateTotalVat { get; set; }
		public decimal SecondReducedVatRateTotalTaxBase { get; set; }
		public decimal SecondReducedVatRateTotalVat { get; set; }
		public decimal IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		public decimal SubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		/// <summary>
		/// Used goods and travel services have one total per rate and no separate VAT.
		/// </summary>
		public decimal UsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }
		public decimal UsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }
		public decimal UsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }
		public decimal TaxFreeTaxBaseTotalAmount { get; set; }
		public decimal TravelServiceTotalAmount { get; set; }
	}
}
