namespace Velsara.Common.Migration
{
    public enum MigrationErrorType
    {
        None = 0,

        /// <summary>
        /// The version in the change log lies outside what this application can migrate.
        /// </summary>
        BadMigrationTable = 1,

        MigrationFailed = 2,
    }
}
