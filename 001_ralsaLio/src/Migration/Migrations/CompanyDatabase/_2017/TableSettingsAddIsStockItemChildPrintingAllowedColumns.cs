/*
 * Adds IsStockItemChildPrintingAllowed to Settings with default 1, unless the create script
 * already names it. Existing rows take the default.
 */
using Velsara.Common.Migration;
using System;
using System.Linq;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017091300)]
    public class TableSettingsAddIsStockItemChildPrintingAllowedColumns : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("Settings");
            if (!ct.Contains("IsStockItemChildPrintingAllowed"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN IsStockItemChildPrintingAllowed integer DEFAULT 1;");
            }
        }
    }
}
