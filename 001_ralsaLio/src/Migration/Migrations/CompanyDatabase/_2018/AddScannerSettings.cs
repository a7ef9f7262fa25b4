using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_01)]
    public class AddScannerSettings : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";

        private const string ScannerBroadcastColumn = "ScannerBroadcast";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. null)
            var tableScript = Connection.GetCreateTableScript(SettingsTable);
            // Both columns are added together, so finding the first one means the second is
            // already there.
            if (tableScript.Contains(ScannerBroadcastColumn))
            {
                return;
            }

            // SQLite fills these defaults into existing Settings rows.
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN ScannerBroadcast varchar DEFAULT 'com.scanner.broadcast';");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN ScannerDataField varchar DEFAULT 'data';");
        }
    }
}
