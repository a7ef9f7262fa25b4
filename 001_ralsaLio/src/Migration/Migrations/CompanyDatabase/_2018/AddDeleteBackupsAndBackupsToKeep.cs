using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_04)]
    public class AddDeleteBackupsAndBackupsToKeep : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";

        private const string DeleteBackupsColumn = "DeleteBackups";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. nevyplnene DefaultDocumentNote)
            var tableScript = Connection.GetCreateTableScript(SettingsTable);
            // DeleteBackups and BackupsToKeep are always added together, so testing one covers
            // both.
            if (tableScript.Contains(DeleteBackupsColumn))
            {
                return;
            }

            Connection.Execute($"ALTER TABLE Settings ADD COLUMN DeleteBackups integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN BackupsToKeep integer NOT NULL DEFAULT 999;");
        }
    }
}
