using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_06)]
    public class AddLicenseValidToColumn : CompanyDatabaseMigrationBase
    {
        private const string CompanyTable = "Company";

        private const string LicenseValidToColumn = "LicenseValidTo";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. null)
            var tableScript = Connection.GetCreateTableScript(CompanyTable);
            // If the column is already there, the migration exits early, so running it again on
            // the same database adds nothing.
            if (tableScript.Contains(LicenseValidToColumn))
            {
                return;
            }

            Connection.Execute($"ALTER TABLE Company ADD COLUMN LicenseValidTo bigint NULL;");
        }
    }
}
