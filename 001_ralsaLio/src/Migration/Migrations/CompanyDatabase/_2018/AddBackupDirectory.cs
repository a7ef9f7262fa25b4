using System;
using ralsaLio.Services;
using Velsara.Common.Migration;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_03)]
    public class AddBackupDirectory : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";

        private const string BackupDirectoryColumn = "BackupDirectory";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. null)
            var tableScript = Connection.GetCreateTableScript(SettingsTable);
            if (tableScript.Contains(BackupDirectoryColumn))
            {
                return;
            }

            // Single quotes are doubled so the path is valid inside the SQL literal; a null path
            // gives an empty string, which still meets NOT NULL.
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN BackupDirectory varchar NOT NULL DEFAULT '" +
                               $"{DependencyService.Get<BackupServiceBase>().GetDefaultBackupDir()?.Replace("'", "''")}';");
        }
    }
}
