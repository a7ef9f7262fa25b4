/*
 * Finds EntityBase table types whose database attribute names IGlobalDatabase.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    class GlobalDatabaseTableTypesProvider: TableTypesProviderBase<IGlobalDatabase>
    {
    }
}
