/*
 * Finds concrete repository types for ICompanyDatabase through the inherited filter.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    public class CompanyDatabaseRepositoryTypesProvider : RepositoryTypesProviderBase<ICompanyDatabase>
    {
    }
}
