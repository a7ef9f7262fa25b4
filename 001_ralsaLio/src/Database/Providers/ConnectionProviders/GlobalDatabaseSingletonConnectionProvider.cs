/*
 * Shared connection provider for the global database file, with index maintenance.
 */
namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public class GlobalDatabaseSingletonConnectionProvider : SingletonConnectionProviderBase<IGlobalDatabase>
    {
    }
}
