namespace Velsara.Eet.Models.Interfaces {
	/// <summary>
	/// The partial amounts together with the sale total.
	/// </summary>
	public interface IEetSaleAmounts : IEetPartialSaleAmounts {
		decimal? SaleTotalAmount { get; set; }
	}
}
