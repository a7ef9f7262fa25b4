/*
 * Declares fetches of lists that take only a cancellation token: activities, bank accounts,
 * centres, payment method accountings and payment methods, each returned as a sequence.
 * GetPaymentTypeLastChanges returns a single DTO rather than a list.
 */
using ralsaLio.Api.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
    public interface IGeneralListApiService
    {
        Task<IEnumerable<ActivityDto>> GetActivities(CancellationToken cancellationToken = default);
        Task<IEnumerable<BankAccountDto>> GetBankAccounts(CancellationToken cancellationToken = default);
        Task<IEnumerable<CentreDto>> GetCentres(CancellationToken cancellationToken = default);
        Task<IEnumerable<PaymentMethodAccountingDto>> GetPaymentMethodAccountings(CancellationToken cancellationToken = default);
        Task<IEnumerable<PaymentMethodDto>> GetPaymentMethods(CancellationToken cancellationToken = default);
        Task<PaymentTypeLastChangesDto> GetPaymentTypeLastChanges(CancellationToken cancellationToken = default);
    }
}
