/*
 * Defines the issue slip document DTO and its IForeignCurrencyDocument view. In that view the
 * currency is always ApiConstants.HomeCurrencyGuid, there is never an exchange rate, and every
 * amount is the document's own home-currency total.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Enumerations;
using System;

namespace ralsaLio.Api.Models.Documents.IssueSlip
{
    public class IssueSlipDto : DocumentDtoBase<IssueSlipItemDto>, IForeignCurrencyDocument
    {
        public IssueSlipStatusEnum IssueSlipStatus { get; set; }

        public Guid? PaymentTypeGuid { get; set; }

        public bool ReverseCharge { get; set; }

        public DateTimeOffset? DateOrder { get; set; }

        public string NumberOrder { get; set; }


        /// <summary>
        /// Example: TotalPriceWithVAT 100.00 with RoundingAmount 0.40 gives 99.60.
        /// </summary>
        public decimal TotalPriceWithoutRoundingInForeignCurrency => TotalPriceWithVAT - RoundingAmount;

        public decimal TotalPriceInForeignCurrency => TotalPriceWithVAT;


        public decimal? ExchangeRate => null;

        public int? ExchangeRateQuantity => null;

        public Guid CurrencyGuid => ApiConstants.HomeCurrencyGuid;


        public decimal RoundingAmountInForeignCurrency => RoundingAmount;

        /// <summary>
        /// Gets or sets PaymentType.
        /// </summary>
        public PaymentType? PaymentType { get; set; }
    }
}
