/*
 * Global database target version: the highest global migration version, or else the first version.
 */
namespace ralsaLio.Database.Providers
{
    class GlobalDatabaseTargetVersionProvider : DatabaseTargetVersionProviderBase<IGlobalDatabase>
    {
    }
}
