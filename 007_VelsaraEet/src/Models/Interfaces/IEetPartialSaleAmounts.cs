namespace Velsara.Eet.Models.Interfaces {
	/// <summary>
	/// Amounts of a sale per VAT rate and per EET item type; null means the amount is not sent.
	/// </summary>
	public interface IEetPartialSaleAmounts {
		decimal? BasicVatRateTotalTaxBase { get; set; }
		decimal? BasicVatRateTotalVat { get; set; }
		decimal? FirstReducedVatRateTotalTaxBase { get; set; }
		decimal? FirstReducedVatRateTotalVat { get; set; }
		decimal? SecondReducedVatRateTotalTaxBase { get; set; }
		decimal? SecondReducedVatRateTotalVat { get; set; }
		decimal? IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		decimal? SubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
		decimal? UsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }
		decimal? UsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }
		decimal? UsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }
		decimal? TaxFreeTaxBaseTotalAmount { get; set; }
		decimal? TravelServiceTotalAmount { get; set; }
	}
}
