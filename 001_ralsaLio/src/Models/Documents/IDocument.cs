/*
 * Broad document contract combining an Id entity and partner naming with contact and address
 * fields, items, prices split into high, low and third bands with their VAT, rounding settings,
 * sync status, and deletion and read-only flags.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Interfaces;
using Velsara.Calculations.VatCalculation.Constants;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models.Documents
{
    public interface IDocument : IEntity, IBusinessPartnerSupport
    {
        /// <summary>
        /// Items are exposed only as an IEnumerable of IDocumentItem, so callers of this contract
        /// can enumerate them but not add or remove them.
        /// </summary>
        IEnumerable<IDocumentItem> Items { get; }

        Guid? BusinessPartnerId { get; set; }

        bool CalculateVat { get; set; }

        int? Centre { get; set; }

        string City { get; set; }

        string Country { get; set; }

        Guid? CreatedBy { get; set; }

        DateTimeOffset Date { get; set; }

        string Division { get; set; }

        string DocumentNumber { get; set; }

        /// <summary>
        /// DocumentType has no setter here, unlike most members, so the numerical series type
        /// cannot be changed through this interface.
        /// </summary>
        NumericalSeriesDocumentType DocumentType { get; }
        
        string Email { get; set; }

        string Fax { get; set; }

        /// <summary>
        /// Unlike Items, this is a settable, mutable List of clear-instance objects.
        /// </summary>
        List<Utils.IClearInstance> ChildClearInstances { get; set; }

        string IdentificationNumber { get; set; }

        string InternalNote { get; set; }

        bool IsDeleted { get; set; }

        bool IsReadOnly { get; set; }

        string MobilePhone { get; set; }

        string Note { get; set; }

        int? Operation { get; set; }

        string Phone { get; set; }

        DateTimeOffset? PhSyncDate { get; set; }

        string PhSyncNote { get; set; }

        SyncStatusEnum PhSyncStatus { get; set; }

        decimal Price { get; set; }

        decimal PriceHigh { get; set; }

        decimal PriceHighVat { get; set; }

        decimal PriceLow { get; set; }

        decimal PriceLowVat { get; set; }

        decimal PriceThird { get; set; }

        decimal PriceThirdVat { get; set; }

        decimal RoundingAmount { get; set; }

        RoundingDocumentType RoundingDocument { get; set; }

        RoundingVatType RoundingVat { get; set; }

        DateTimeOffset? ServerModifiedDate { get; set; }

        string Street { get; set; }

        string TaxIdentificationNumber { get; set; }

        string Text { get; set; }

        decimal TotalPrice { get; set; }

        VatCalculationMethodEnum VatCalculationMethod { get; set; }

        string Zip { get; set; }
    }
}
