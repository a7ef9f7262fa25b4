/*
 * Company database target version: the highest company migration version, or else the first
 * version.
 */
namespace ralsaLio.Database.Providers
{
    class CompanyDatabaseTargetVersionProvider : DatabaseTargetVersionProviderBase<ICompanyDatabase>
    {
    }
}
