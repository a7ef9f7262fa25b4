/*
 * Adds to Settings an IsCheckPinAtStartup flag defaulting to 0 and a nullable Pin of up to 50
 * characters; only the flag's name is checked, so both columns arrive together or neither does.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017012000)]
    public class TableSettingsAddColumnsForSecurity : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Settings").Contains("IsCheckPinAtStartup")) { return; }
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN IsCheckPinAtStartup integer NOT NULL DEFAULT 0;");
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN Pin varchar(50) NULL;");
        }
    }
}
