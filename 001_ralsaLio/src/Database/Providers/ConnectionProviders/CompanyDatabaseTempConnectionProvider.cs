/*
 * Short-lived connection to a company database, opened on an explicitly given path.
 */
namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public class CompanyDatabaseTempConnectionProvider : TempConnectionProviderBase<ICompanyDatabase>
    {
    }
}
