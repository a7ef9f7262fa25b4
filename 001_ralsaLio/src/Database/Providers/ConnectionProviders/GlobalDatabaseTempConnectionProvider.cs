/*
 * Short-lived connection to a global database, opened on an explicitly given path.
 */
namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public class GlobalDatabaseTempConnectionProvider : TempConnectionProviderBase<IGlobalDatabase>
    {
    }
}
