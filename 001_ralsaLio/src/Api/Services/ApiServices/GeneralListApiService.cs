/*
 * Fetches the company's code lists (activities, bank accounts, centres, payment types, and how
 * payment types are booked) through the inherited GetEntities, each from a parameterless request.
 * Each of these calls therefore returns the whole list, with no paging and no change date. The
 * payment-type change time goes through SendRequest instead, because its answer is a single record
 * rather than a list.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.Company;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ServiceStack;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// The company's code lists, each fetched whole from its own route.
    /// </summary>
    public class GeneralListApiService : ApiServiceBase, IGeneralListApiService
    {
        public Task<IEnumerable<ActivityDto>> GetActivities(CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetActivitiesRequestDto(), cancellationToken);
        }

        public Task<IEnumerable<BankAccountDto>> GetBankAccounts(CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetBankAccountsRequestDto(), cancellationToken);
        }

        public Task<IEnumerable<CentreDto>> GetCentres(CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetCentresRequestDto(), cancellationToken);
        }

        public Task<IEnumerable<PaymentMethodAccountingDto>> GetPaymentMethodAccountings(CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetPaymentMethodAccountingsRequestDto(), cancellationToken);
        }

        public Task<IEnumerable<PaymentMethodDto>> GetPaymentMethods(CancellationToken cancellationToken = default)
        {
            // Both payment types used in sale vouchers and those used in other agendas arrive in
            // this one list, told apart by their flags.
            return GetEntities(new GetPaymentMethodsRequestDto(), cancellationToken);
        }

        public Task<PaymentTypeLastChangesDto> GetPaymentTypeLastChanges(CancellationToken cancellationToken = default)
        {
            // PaymentTypeLastChangesDto is not an IEntityDto, so it goes through SendRequest with
            // the IReturn cast rather than through GetEntities.
            return SendRequest((IReturn<PaymentTypeLastChangesDto>)new GetPaymentTypeLastChangesRequestDto(), cancellationToken);
        }
    }
}
