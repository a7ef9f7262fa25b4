using ralsaLio.Database;

namespace ralsaLio.Migration
{
    /// <summary>
    /// The migration service of one kind of database, resolved by its database type.
    /// </summary>
    public interface IDatabaseMigrationService<TDatabase> : IMigrationService
        where TDatabase : IDatabase
    {
    }
}
