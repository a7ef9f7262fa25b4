/*
 * Maps business partners between the database entity and the API DTO in both directions, field by
 * field. Some fields are renamed on the way: Id and Guid, IdentificationNumber and IC,
 * TaxIdentificationNumber and DIC, PaymentMethodId and PaymentTypeGuid, CenterId and CentreGuid,
 * OperationId and ActivityGuid. The entity direction also fixes PhId and sets the sync status from
 * a previously stored entity when one is passed. Both methods override MphGenericFactoryBase, so
 * the class can be used through IMphGenericFactory<BusinessPartner, BusinessPartnerDto>.
 */
using ralsaLio.Api.Models;
using ralsaLio.Models;
using System;

namespace ralsaLio.Api.Factories
{
    public class MphBusinessPartnerFactory : MphGenericFactoryBase<BusinessPartner, BusinessPartnerDto>
    {
        /// <summary>
        /// Only fields with a DTO counterpart are copied. PhId and MphSyncStatus stay on the entity
        /// and are not sent.
        /// </summary>
        public override BusinessPartnerDto ConvertToDto(BusinessPartner businessPartner) =>
            new BusinessPartnerDto
            {
                Guid = businessPartner.Id,

                IC = businessPartner.IdentificationNumber,
                DIC = businessPartner.TaxIdentificationNumber,
                CompanyName = businessPartner.CompanyName,
                Name = businessPartner.Name,
                Division = businessPartner.Division,
                Street = businessPartner.Street,
                Zip = businessPartner.Zip,
                City = businessPartner.City,
                Country = businessPartner.Country,
                Email = businessPartner.Email,
                Phone = businessPartner.Phone,
                MobilePhone = businessPartner.MobilePhone,
                Fax = businessPartner.Fax,
                Web = businessPartner.Web,
                Number = businessPartner.Number,
                DueDateLimit = businessPartner.DueDateLimit,
                Contract = businessPartner.Contract,
                SellingPriceType = businessPartner.SellingPriceType,
                PaymentTypeGuid = businessPartner.PaymentMethodId,
                Groups = businessPartner.Groups,
                Keys = businessPartner.Keys,
                CentreGuid = businessPartner.CenterId,
                ActivityGuid = businessPartner.OperationId,
                Message = businessPartner.Message,
                ServerModifiedDate = businessPartner.ServerModifiedDate
            };

        /// <summary>
        /// The original entity is read only for its sync status. None of its other values are kept,
        /// so every field of the result comes from the DTO, even when the DTO leaves a field null.
        /// </summary>
        public override BusinessPartner ConvertToDbEntity(BusinessPartnerDto businessPartnerDto, BusinessPartner originalBusinessPartner = null)
        {
            var businessPartner = new BusinessPartner
            {
                Id = businessPartnerDto.Guid,
                PhId = -1,

                IdentificationNumber = businessPartnerDto.IC,
                TaxIdentificationNumber = businessPartnerDto.DIC,
                CompanyName = businessPartnerDto.CompanyName,
                Name = businessPartnerDto.Name,
                Division = businessPartnerDto.Division,
                Street = businessPartnerDto.Street,
                Zip = businessPartnerDto.Zip,
                City = businessPartnerDto.City,
                Country = businessPartnerDto.Country,
                Email = businessPartnerDto.Email,
                Phone = businessPartnerDto.Phone,
                MobilePhone = businessPartnerDto.MobilePhone,
                Fax = businessPartnerDto.Fax,
                Web = businessPartnerDto.Web,
                Number = businessPartnerDto.Number,
                DueDateLimit = businessPartnerDto.DueDateLimit,
                Contract = businessPartnerDto.Contract,
                SellingPriceType = businessPartnerDto.SellingPriceType,
                PaymentMethodId = businessPartnerDto.PaymentTypeGuid,
                Groups = businessPartnerDto.Groups,
                Keys = businessPartnerDto.Keys,
                CenterId = businessPartnerDto.CentreGuid,
                OperationId = businessPartnerDto.ActivityGuid,
                Message = businessPartnerDto.Message,
                ServerModifiedDate = businessPartnerDto.ServerModifiedDate
            };

            // Worked cases: an original whose status is NewAndDeleted gives DeletedOnClient. An
            // original with any other status gives Synchronized, and so does passing no original
            // (null).
            if (originalBusinessPartner != null && originalBusinessPartner.MphSyncStatus == MphSyncStatus.NewAndDeleted)
            {
                businessPartner.MphSyncStatus = MphSyncStatus.DeletedOnClient;
            }
            else
            {
                businessPartner.MphSyncStatus = MphSyncStatus.Synchronized;
            }

            return businessPartner;
        }
    }
}
