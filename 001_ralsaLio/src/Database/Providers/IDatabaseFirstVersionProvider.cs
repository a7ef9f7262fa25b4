/*
 * Exposes the first version number for one database type.
 */
namespace ralsaLio.Database.Providers
{
    internal interface IDatabaseFirstVersionProvider<TDatabase>
       where TDatabase : IDatabase
    {
        int FirstDbVersion { get; }
    }
}
