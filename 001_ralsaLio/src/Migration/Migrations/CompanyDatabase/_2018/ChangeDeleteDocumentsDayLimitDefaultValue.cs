/*
 * Changes the default of DeleteDocumentsDayLimit in Settings from 0 to 999 by rebuilding the
 * table, since SQLite cannot change a column default in place. Rows are copied to a temporary
 * table, Settings is dropped and recreated from its own edited script, and the rows are copied
 * back.
 */
using SQLite;
using Velsara.Common.Migration;
using System;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018062700)]
    public class ChangeDeleteDocumentsDayLimitDefaultValue : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SettingsTable = "Settings";

        private const string TempSettingsTable = "TempSettings";

        private const string DeleteDocumentsDayLimitColumn = "DeleteDocumentsDayLimit";

        private const string DeleteSynchronizedDocumentsColumn = "DeleteSynchronizedDocuments";

        #endregion

        #region public methods

        public override void Up()
        {
            var currentScript = Connection.GetCreateTableScript(SettingsTable);
            // Works only if the stored script begins with exactly this quoted name. Otherwise the
            // text stays unchanged, and the Execute below tries to create Settings again.
            var tempTableScript = currentScript.Replace("CREATE TABLE \"Settings\"", "CREATE TEMP TABLE \"TempSettings\"");

            Connection.Execute(tempTableScript);

            Connection.Execute("INSERT INTO TempSettings SELECT * FROM Settings;");

            Connection.DropTable(SettingsTable);

            var newSettingsScript = currentScript.Replace("DeleteDocumentsDayLimit integer NOT NULL DEFAULT 0", "DeleteDocumentsDayLimit integer NOT NULL DEFAULT 999");

            Connection.Execute(newSettingsScript);

            // SELECT * lines up because both tables come from the same script and share the same
            // column order.
            Connection.Execute("INSERT INTO Settings SELECT * FROM TempSettings;");

            // Rows with DeleteSynchronizedDocuments turned off get 999; rows with it turned on
            // keep their copied limit.
            Connection.Execute("UPDATE Settings SET DeleteDocumentsDayLimit = 999 WHERE DeleteSynchronizedDocuments = 0;");

            Connection.DropTable(TempSettingsTable);
        }

        #endregion
    }
}
