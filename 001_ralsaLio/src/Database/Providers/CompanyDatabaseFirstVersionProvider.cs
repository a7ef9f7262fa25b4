/*
 * Fixes the company database's first version, used when no migrations exist.
 */
namespace ralsaLio.Database.Providers
{
    class CompanyDatabaseFirstVersionProvider : DatabaseFirstVersionProviderBase<ICompanyDatabase>
    {
        public override int FirstDbVersion => 2016120500;
    }
}
