/*
 * Adds a nullable BackupUri text column to the Settings table; existing rows get NULL because no
 * default is given.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018040500)]
    internal class AddBackupUriColumnToSettings : CompanyDatabaseMigrationBase
    {
        #region public methods

        public override void Up()
        {
            Connection.Execute("ALTER TABLE Settings ADD COLUMN BackupUri varchar NULL;");
        }

        #endregion
    }
}
