/*
 * Read-only currency, exchange rate and quantity, and totals and rounding in foreign currency; the
 * rate and quantity may be null.
 */
using System;

namespace ralsaLio.Api.Models.Documents
{
	public interface IForeignCurrencyDocument
	{
		Guid CurrencyGuid { get; }

		decimal? ExchangeRate { get; }
		int? ExchangeRateQuantity { get; }

		decimal RoundingAmountInForeignCurrency { get; }
		decimal TotalPriceInForeignCurrency { get; }
		decimal TotalPriceWithoutRoundingInForeignCurrency { get; }
	}
}
