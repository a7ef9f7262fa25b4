/*
 * Adds integer HasSerialNumber and HasBatch columns to StockItem, each guarded separately by a
 * check on the create script, so one can be added while the other already exists. Each new column
 * is then set to 0 on all rows.
 */
using System;
using System.Linq;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017060600)]
    public class TableStockItemAddColumnsHasBatchAndSerialNumber : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableSchema = Connection.GetCreateTableScript("StockItem");

            if (!tableSchema.Contains("HasSerialNumber"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN HasSerialNumber integer;");
                // Sets existing rows to 0 so they do not keep NULL.
                Connection.Execute("UPDATE StockItem SET HasSerialNumber = 0");
            }

            if (!tableSchema.Contains("HasBatch"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN HasBatch integer;");
                Connection.Execute("UPDATE StockItem SET HasBatch = 0");
            }
        }
    }
}
