/*
 * The global database uses the fixed file name mk_global, whatever the company unit.
 */
namespace ralsaLio.Database.Providers
{
    public class GlobalDatabasePathProvider : ActiveDatabasePathProviderBase<IGlobalDatabase>
    {
        protected override string DbFileName => "mk_global";
    }
}
