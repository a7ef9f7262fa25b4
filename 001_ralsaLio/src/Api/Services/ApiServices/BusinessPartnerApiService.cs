/*
 * Wraps each business-partner call in its request object and hands it to the matching generic
 * helper that ApiServiceBase supplies, so the request type alone chooses the route. The service
 * keeps no state of its own. A call's result type is decided by the helper it uses: a response
 * wrapper for a save, bare records for a list, guids for the deleted list, and an MphException
 * value for a delete.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.PutEntity;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// Save, list, deleted list and delete of business partners on the business-partner routes.
    /// </summary>
    public class BusinessPartnerApiService : ApiServiceBase, IBusinessPartnerApiService
    {
        public Task<MphResponse<BusinessPartnerDto>> SaveBusinessPartner(BusinessPartnerDto businessPartner, CancellationToken cancellationToken = default)
        {
            // The partner is sent whole as RequestData. The answer comes back wrapped in
            // MphResponse, not as a bare BusinessPartnerDto.
            return SaveEntity(new PutBusinessPartnerRequestDto() { RequestData = businessPartner }, cancellationToken);
        }

        public Task<List<Guid>> GetDeletedBusinessPartners(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            return GetDeletedEntities(new GetDeletedBusinessPartnersRequestDto() { ModifiedDate = modifiedDate }, cancellationToken);
        }

        public Task<IEnumerable<BusinessPartnerDto>> GetBusinessPartners(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            // A null modifiedDate, take or skip is put into the request as null. None of them is
            // checked here.
            return GetEntities(new GetBusinessPartnersRequestDto() { ModifiedDate = modifiedDate, Take = take, Skip = skip }, cancellationToken);
        }

        public Task<MphException> DeleteBusinessPartner(Guid businessPartnerId, CancellationToken cancellationToken = default)
        {
            // Only the guid goes into the request. The delete answers with an MphException value,
            // as its return type states, and never with the partner.
            return DeleteEntity(new DeleteBusinessPartnerRequestDto() { Guid = businessPartnerId }, cancellationToken);
        }
    }
}
