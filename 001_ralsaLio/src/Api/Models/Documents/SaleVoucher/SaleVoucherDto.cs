/*
 * Defines a sale voucher DTO that carries, besides the shared document fields, the Eet-prefixed
 * values required by IEetSupportDto and the voucher's payments. Every member here is a plain
 * property with no computed values. The Eet request and response XML and the certificate
 * thumbprint are held as strings.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using System;
using System.Collections.Generic;

namespace ralsaLio.Api.Models.Documents.SaleVoucher
{
    public class SaleVoucherDto : DocumentDtoBase<SaleVoucherItemDto>, IEetSupportDto
    {
        public SaleVoucherType SaleVoucherType { get; set; }

        public string EetTaxPayerSignatureCode { get; set; }

        public string EetTaxPayerSecurityCode { get; set; }

        public string EetFiscalIdentificationCode { get; set; }

        public int? EetBusinessPremisesId { get; set; }

        public string EetCashRegisterId { get; set; }

        public bool? EetIsVerificationSendingMode { get; set; }

        public int? EetSaleMode { get; set; }

        public DateTimeOffset? EetSaleDate { get; set; }

        public DateTimeOffset? EetSendingDate { get; set; }

        public DateTimeOffset? EetReceivedDate { get; set; }

        public string EetResponseDetailsData { get; set; }

        /// <summary>
        /// A non-nullable enum, so it holds its zero value when no value is set.
        /// </summary>
        public DocumentEetStatusEnum EetStatus { get; set; }

        public int? EetErrorCode { get; set; }

        public string EetRequestXml { get; set; }

        public string EetResponseXml { get; set; }

        public string EetCertificateThumbprint { get; set; }

        /// <summary>
        /// The Eet amounts are nullable, so a missing amount stays null instead of reading as 0.
        /// </summary>
        public decimal? EetIntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }

        public decimal? EetSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }

        public decimal? EetUsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }

        public decimal? EetUsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }

        public decimal? EetUsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }

        public decimal? EetTravelServiceTotalAmount { get; set; }

        public decimal? EetTaxFreeTaxBaseTotalAmount { get; set; }

        public decimal? EetBasicVatRateTotalTaxBase { get; set; }

        public decimal? EetBasicVatRateTotalVat { get; set; }

        public decimal? EetFirstReducedVatRateTotalTaxBase { get; set; }

        public decimal? EetFirstReducedVatRateTotalVat { get; set; }

        public decimal? EetSecondReducedVatRateTotalTaxBase { get; set; }

        public decimal? EetSecondReducedVatRateTotalVat { get; set; }

        public decimal? EetSaleTotalAmount { get; set; }

        /// <summary>
        /// Starts as an empty HashSet, which drops any payment that DocumentPaymentDto's equality
        /// treats as already present.
        /// </summary>
        public ICollection<DocumentPaymentDto> SaleVoucherPayments { get; set; } = new HashSet<DocumentPaymentDto>();
    }
}
