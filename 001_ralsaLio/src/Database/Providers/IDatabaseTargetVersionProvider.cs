/*
 * Exposes the target version number for one database type.
 */
namespace ralsaLio.Database.Providers
{
    internal interface IDatabaseTargetVersionProvider<TDatabase>
        where TDatabase : IDatabase
    {
        int TargetDbVersion { get; }
    }
}
