/*
 * Read-only per-item price, sum, VAT and unit price in foreign currency.
 */
namespace ralsaLio.Api.Models.Documents
{
	public interface IForeignCurrencyDocumentItem
	{
		decimal PriceInForeignCurrency { get; }
		decimal PriceSumInForeignCurrency { get; }
		decimal PriceVatInForeignCurrency { get; }
		decimal UnitPriceInForeignCurrency { get; }
	}
}
