/*
 * Finds concrete repository types for IGlobalDatabase through the inherited filter.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    public class GlobalDatabaseRepositoryTypesProvider : RepositoryTypesProviderBase<IGlobalDatabase>
    {
    }
}
