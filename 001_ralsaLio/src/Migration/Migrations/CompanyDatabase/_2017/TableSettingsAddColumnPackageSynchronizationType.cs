/*
 * Adds a PackageSynchronizationType integer column to Settings when its create script lacks that
 * name; the column has no default, so existing rows read NULL.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017010600)]
    public class TableSettingsAddColumnPackageSynchronizationType : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Settings").Contains("PackageSynchronizationType")) { return; }
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN PackageSynchronizationType integer;");
        }
    }
}
