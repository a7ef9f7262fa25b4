/*
 * Points at a database file with the fixed name ralsaLio.
 */
namespace ralsaLio.Database.Providers
{
    public class OldCompanyDatabasePathProvider : ActiveDatabasePathProviderBase<IOldCompanyDatabase>
    {
        protected override string DbFileName => "ralsaLio";
    }
}
