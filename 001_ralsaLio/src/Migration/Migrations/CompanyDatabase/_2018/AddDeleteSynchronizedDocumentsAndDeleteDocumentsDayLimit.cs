/*
 * Adds two integer columns to Settings, DeleteSynchronizedDocuments and DeleteDocumentsDayLimit,
 * each NOT NULL with default 0. It uses two statements because SQLite's ADD COLUMN adds one column
 * per statement.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018062200)]
    public class AddDeleteSynchronizedDocumentsAndDeleteDocumentsDayLimit : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";

        private const string DeleteSynchronizedDocumentsColumn = "DeleteSynchronizedDocuments";

        private const string DeleteDocumentsDayLimitColumn = "DeleteDocumentsDayLimit";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN DeleteSynchronizedDocuments integer NOT NULL DEFAULT 0;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN DeleteDocumentsDayLimit integer NOT NULL DEFAULT 0;");
        }
    }
}
