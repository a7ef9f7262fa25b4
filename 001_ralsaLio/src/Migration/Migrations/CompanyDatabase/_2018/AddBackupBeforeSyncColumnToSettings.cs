/*
 * Adds a BackupBeforeSync integer column to Settings, NOT NULL with default 1, so existing rows
 * start at 1.
 */
namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [Velsara.Common.Migration.DatabaseMigration(2018042300)]
    public class AddBackupBeforeSyncColumnToSettings : CompanyDatabaseMigrationBase
    {
        #region public methods

        public override void Up()
        {
            Connection.Execute("ALTER TABLE Settings ADD COLUMN BackupBeforeSync integer NOT NULL DEFAULT 1;");
        }

        #endregion
    }
}
