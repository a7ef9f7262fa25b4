/*
 * Asynchronous store of company accounts: save, delete, and find either all for the service or
 * those for a given service id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.SecureStorage
{
    public interface IAccountStoreService
    {
        Task SaveAsync(CompanyAccount companyAccount);
        Task DeleteAsync(CompanyAccount companyAccount);
        Task<List<CompanyAccount>> FindAccountsForServiceAsync();
        Task<List<CompanyAccount>> FindAccountsForServiceAsync(string serviceId);
    }
}
