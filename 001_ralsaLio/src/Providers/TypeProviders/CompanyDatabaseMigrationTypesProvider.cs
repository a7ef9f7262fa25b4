/*
 * Finds migration types for ICompanyDatabase using the inherited migration filter.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    public class CompanyDatabaseMigrationTypesProvider : DatabaseMigrationTypesProviderBase<ICompanyDatabase>
    {
    }
}
