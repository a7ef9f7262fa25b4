/*
 * Adds the float column PhReservedQuantity to StockItem when the create script lacks that name.
 * Existing rows are not filled and read as null.
 */
using System;
using System.Linq;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    using Velsara.Common.Migration;

    [DatabaseMigration(2017072000)]
    public class TableStockItemAddColumnPhReservedQuantity : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("StockItem");
            if (!ct.Contains("PhReservedQuantity"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN PhReservedQuantity float;");
            }
        }
    }
}
