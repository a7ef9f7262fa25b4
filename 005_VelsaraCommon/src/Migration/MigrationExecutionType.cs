namespace Velsara.Common.Migration
{
    public enum MigrationExecutionType
    {
        /// <summary>
        /// The database already had the application's version.
        /// </summary>
        NoMigration = 0,

        InitializeNewDb = 1,

        Migration = 2,
    }
}
