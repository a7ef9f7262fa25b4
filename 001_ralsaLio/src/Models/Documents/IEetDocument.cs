/*
 * EET data carried by a document: premises and register identifiers, certificate alias and
 * thumbprint, request and response XML, security, signature and fiscal identification codes, sale,
 * sending and received times, status, error code, and nullable amounts split by VAT rate band,
 * used goods and subsequent payments.
 */
using ralsaLio.Eet;
using System;

namespace ralsaLio.Models.Documents
{
    public interface IEetDocument
    {
        int? EetBusinessPremisesId { get; set; }
        string EetCashRegisterId { get; set; }
        string EetCertificateAlias { get; set; }
        string EetCertificateThumbprint { get; set; }
        int? EetErrorCode { get; set; }
        decimal? EetExemptPrice { get; set; }
        string EetFiscalIdentificationCode { get; set; }
        decimal? EetIntendedSubsequentDrawingOrSettlementPaymentsPrice { get; set; }
        bool? EetIsVerificationSendingMode { get; set; }
        decimal? EetPriceHigh { get; set; }
        /// <summary>
        /// The three Total properties have no setter, unlike the price and VAT pairs beside them,
        /// so callers can only read them.
        /// </summary>
        decimal? EetPriceHighTotal { get; }
        decimal? EetPriceHighVat { get; set; }
        decimal? EetPriceLow { get; set; }
        decimal? EetPriceLowTotal { get; }
        decimal? EetPriceLowVat { get; set; }
        decimal? EetPriceThird { get; set; }
        decimal? EetPriceThirdTotal { get; }
        decimal? EetPriceThirdVat { get; set; }
        DateTimeOffset? EetReceivedDate { get; set; }
        string EetRequestXml { get; set; }
        /// <summary>
        /// Response details appear twice side by side: as a typed EetResponseDetails object and as
        /// the string EetResponseDetailsData.
        /// </summary>
        EetResponseDetails EetResponseDetails { get; set; }
        string EetResponseDetailsData { get; set; }
        string EetResponseXml { get; set; }
        DateTimeOffset? EetSaleDate { get; set; }
        int? EetSaleMode { get; set; }
        DateTimeOffset? EetSendingDate { get; set; }
        /// <summary>
        /// Non-nullable, unlike most members here, so every implementer always holds some status
        /// value.
        /// </summary>
        DocumentEetStatusEnum EetStatus { get; set; }
        decimal? EetSubsequentDrawingOrSettlementPaymentsPrice { get; set; }
        string EetTaxPayerSecurityCode { get; set; }
        string EetTaxPayerSignatureCode { get; set; }
        decimal? EetTotalPrice { get; set; }
        decimal? EetUsedGoodsBasicVatRatePrice { get; set; }
        decimal? EetUsedGoodsFirstReducedVatRatePrice { get; set; }
        decimal? EetUsedGoodsSecondReducedVatRatePrice { get; set; }
        decimal? FirstReducedVatRateTotalTaxBase { get; set; }
        decimal? FirstReducedVatRateTotalVat { get; set; }
        decimal? IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
        /// <summary>
        /// IsEetError is read-only and non-nullable, while EetErrorCode is a settable nullable int.
        /// </summary>
        bool IsEetError { get; }
        decimal? SubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
        decimal? TaxFreeTaxBaseTotalAmount { get; set; }
        decimal? TravelServiceTotalAmount { get; set; }
        decimal? UsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }
        decimal? UsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }
        decimal? UsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }
    }
}
