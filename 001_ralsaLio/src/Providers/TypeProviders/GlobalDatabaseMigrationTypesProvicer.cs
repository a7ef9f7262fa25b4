/*
 * Finds migration types for IGlobalDatabase using the inherited migration filter.
 */
using ralsaLio.Database;

namespace ralsaLio.Providers.TypeProviders
{
    public class GlobalDatabaseMigrationTypesProvicer : DatabaseMigrationTypesProviderBase<IGlobalDatabase>
    {
    }
}
