/*
 * Fixes the global database's first version, used when no migrations exist.
 */
namespace ralsaLio.Database.Providers
{
    class GlobalDatabaseFirstVersionProvider : DatabaseFirstVersionProviderBase<IGlobalDatabase>
    {
        public override int FirstDbVersion => 2021020900;
    }
}
