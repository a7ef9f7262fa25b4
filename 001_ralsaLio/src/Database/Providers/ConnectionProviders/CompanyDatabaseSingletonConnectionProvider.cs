/*
 * Shared connection provider for the active company database, which reopens when the path changes.
 */
namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public class CompanyDatabaseSingletonConnectionProvider : SingletonConnectionProviderBase<ICompanyDatabase>
    {
    }
}
