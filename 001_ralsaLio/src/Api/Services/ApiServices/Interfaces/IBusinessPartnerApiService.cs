/*
 * Declares the remote operations for business partners: saving one partner with a wrapped
 * response, deleting one by id with an exception object as the result, and fetching partners or
 * deleted ids changed since an optional date. The list query pages with optional take and skip.
 */
using ralsaLio.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
    public interface IBusinessPartnerApiService
    {
        Task<MphResponse<BusinessPartnerDto>> SaveBusinessPartner(BusinessPartnerDto businessPartner, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedBusinessPartners(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
        Task<IEnumerable<BusinessPartnerDto>> GetBusinessPartners(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default);
        Task<MphException> DeleteBusinessPartner(Guid businessPartnerId, CancellationToken cancellationToken = default);
    }
}
