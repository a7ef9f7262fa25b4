/*
 * Adds eleven restriction columns to Settings, one ALTER TABLE per column, because SQLite's ADD
 * COLUMN adds a single column per statement.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018050901)]
    internal class AddRestrictionColumnsToSettings : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SettingsTable = "Settings";

        #endregion

        #region public methods

        public override void Up()
        {
            // LockPin and Administration default to 0, so existing rows start with both turned
            // off.
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN LockPin integer NOT NULL DEFAULT 0;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN Administration integer NOT NULL DEFAULT 0;");

            // AdministrationPass is the only nullable column here and has no default, so existing
            // rows hold NULL.
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN AdministrationPass varchar NULL;");

            // From here on every flag defaults to 1. AddRestrictionsHashColumnToSettings hashes
            // these values, so changing a default changes the hash stored for existing rows.
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN ChangePrice integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN TextItems integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN DelayedDocument integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN ChangeEet integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN DeleteItem integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN ExportXml integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN CreateBackup integer NOT NULL DEFAULT 1;");

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN RestoreBackup integer NOT NULL DEFAULT 1;");
        }

        #endregion
    }
}
