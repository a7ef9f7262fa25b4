/*
 * Exposes the active path for one database type.
 */
namespace ralsaLio.Database.Providers
{
    public interface IActiveDatabasePathProvider<TDatabase>
        where TDatabase : IDatabase
    {
        string Path { get; }
    }
}
