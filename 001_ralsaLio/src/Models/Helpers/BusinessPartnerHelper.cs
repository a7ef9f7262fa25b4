/*
 * Creates, fills and converts BusinessPartner records, and moves their MphSyncStatus through its
 * states. New partners start as New, and the two status helpers keep that origin. Editing a New
 * partner leaves it New, and deleting it turns it into NewAndDeleted rather than DeletedOnClient.
 */
using ralsaLio.Api;
using ralsaLio.Ares;
using Velsara.Common.Extensions;
using System;

namespace ralsaLio.Models.Helpers
{
    public static class BusinessPartnerHelper
    {
        public const string DefaultCountry = "CZ";

        public static BusinessPartner GetNewBusinessPartner()
        {
            // The new record gets a fresh Guid, PhId -1, Country CZ, status New and the current
            // local time as ServerModifiedDate.
            return new BusinessPartner()
            {
                Id = Guid.NewGuid(),
                PhId = -1,
                Country = DefaultCountry,
                MphSyncStatus = MphSyncStatus.New,
                ServerModifiedDate = DateTimeOffset.Now
            };
        }

        public static void SetFromAresData(this BusinessPartner businessPartner, AresData aresData)
        {
            businessPartner.IdentificationNumber = aresData.TaxId;
            businessPartner.TaxIdentificationNumber = aresData.VatId;
            businessPartner.CompanyName = aresData.BusinessName;
            businessPartner.Country = aresData.Country;
            businessPartner.Zip = aresData.Zip;
            businessPartner.City = aresData.City;
            // Street joins the street name and the number from the ARES helper with a single
            // space.
            businessPartner.Street = $"{aresData.StreetName} {aresData.GetLandRegistryNumberByHouseNumberAndOrientationNumber()}";
        }

        public static void SetMphSyncStatusAsModified(this BusinessPartner businessPartner)
        {
            // New and NewAndDeleted are left as they are; any other status becomes Changed.
            if (businessPartner.MphSyncStatus.NotIn(MphSyncStatus.New, MphSyncStatus.NewAndDeleted))
            {
                businessPartner.MphSyncStatus = MphSyncStatus.Changed;
            }
        }

        public static void SetMphSyncStatusAsDeleted(this BusinessPartner businessPartner)
        {
            // A New partner becomes NewAndDeleted; any other status, Changed included, becomes
            // DeletedOnClient.
            if (businessPartner.MphSyncStatus == MphSyncStatus.New)
            {
                businessPartner.MphSyncStatus = MphSyncStatus.NewAndDeleted;
                return;
            }

            businessPartner.MphSyncStatus = MphSyncStatus.DeletedOnClient;
        }

        /// <summary>
        /// Copies six identifying fields into the lighter BusinessPartnerSimple, the type that
        /// BusinessPartnerGridRowGroup holds.
        /// </summary>
        public static BusinessPartnerSimple ToBusinessPartnerSimple(this BusinessPartner businessPartner)
        {
            return new BusinessPartnerSimple
            {
                Id = businessPartner.Id,
                PhId = businessPartner.PhId,
                Name = businessPartner.Name,
                CompanyName = businessPartner.CompanyName,
                City = businessPartner.City,
                CompanyNameOrNameNormalized = businessPartner.CompanyNameOrNameNormalized
            };
        }
    }
}
