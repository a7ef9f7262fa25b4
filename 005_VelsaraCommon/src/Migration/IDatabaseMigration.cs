namespace Velsara.Common.Migration
{
    /// <summary>
    /// One step of a database upgrade, created by the migration service for each pending version.
    /// </summary>
    public interface IDatabaseMigration
    {
        void Init(IDbConnection connection, int version);

        void Up();

        /// <summary>
        /// Runs after the migration's transaction has been committed.
        /// </summary>
        void DoAfterMigration();
    }
}
