/*
 * Defines the shared shape of document DTOs, generic over the item DTO so that IssueSlipDto and
 * SaleVoucherDto get typed Items lists. It carries the header data, the partner's name and address
 * fields, price totals, rounding settings, sync fields and an AdditionalInfoList of extra
 * messages. The Items and AdditionalInfoList collections start as empty instances, so a newly
 * built DTO exposes empty collections rather than null.
 */
using ralsaLio.Api.Models.AdditionalInformation;
using ralsaLio.Constants;
using Newtonsoft.Json;
using Velsara.Calculations.VatCalculation.Constants;
using System;
using System.Collections.Generic;

namespace ralsaLio.Api.Models.Documents
{
    public class DocumentDtoBase<TDocumentItem> : IEntityDto where TDocumentItem : DocumentItemDtoBase
    {
        public Guid Guid { get; set; }

        public DateTimeOffset? ServerModifiedDate { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime? Date { get; set; }

        public VatCalculationMethodEnum VatCalculationMethod { get; set; }

        public DateTime? DateAccounting { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// The partner reference is optional, and the partner name and address fields sit on the
        /// document itself beside it.
        /// </summary>
        public Guid? BusinessPartnerGuid { get; set; }

        public string CompanyName { get; set; }

        public string Division { get; set; }

        public string Name { get; set; }

        public string Street { get; set; }

        public string ZIP { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string MobilePhone { get; set; }

        public string Fax { get; set; }

        public decimal Price { get; set; }

        public decimal PriceHigh { get; set; }

        public decimal PriceHighVAT { get; set; }

        public decimal PriceLow { get; set; }

        public decimal PriceLowVAT { get; set; }

        public decimal? PriceThird { get; set; }

        public decimal? PriceThirdVAT { get; set; }

        /// <summary>
        /// Includes RoundingAmount. IssueSlipDto derives the total before rounding by subtracting
        /// RoundingAmount from this value.
        /// </summary>
        public decimal TotalPriceWithVAT { get; set; }

        /// <summary>
        /// Gets or sets rounding amount
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal RoundingAmount { get; set; }

        /// <summary>
        /// Gets or sets rounding vat rate
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RoundingVatType RoundingVat { get; set; }

        /// <summary>
        /// Gets or sets rounding document type
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RoundingDocumentType RoundingDocument { get; set; } = RoundingDocumentType.Math2One;

        /// <summary>
        /// Gets or sets CalculateVat.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool CalculateVat { get; set; }

        public string Note { get; set; }

        public string InternalNote { get; set; }

        public DateTimeOffset? PhSyncDate { get; set; }

        public int? PhSyncStatus { get; set; }

        public string PhSyncNote { get; set; }

        public bool IsDeleted { get; set; }

        public Guid? CentreGuid { get; set; }

        public Guid? ActivityGuid { get; set; }

        public Guid? CreatedBy { get; set; }

        /// <summary>
        /// Starts empty, so callers can add items without creating the list first.
        /// </summary>
        public IList<TDocumentItem> Items { get; set; } = new List<TDocumentItem>();


        /// <summary>
        /// Gets or sets additional informations.
        /// </summary>
        public AdditionalInfoList AdditionalInfoList { get; set; } = new AdditionalInfoList();
    }
}
