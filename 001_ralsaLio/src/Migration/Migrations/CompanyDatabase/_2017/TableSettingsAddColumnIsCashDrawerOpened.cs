/*
 * Adds an IsCashDrawerOpened integer column to Settings with default 0, returning early if the
 * create script already names it, so reruns add nothing.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017011800)]
    class TableSettingsAddColumnIsCashDrawerOpened : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Settings").Contains("IsCashDrawerOpened")) { return; }
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN IsCashDrawerOpened integer NOT NULL DEFAULT 0;");
        }
    }
}
