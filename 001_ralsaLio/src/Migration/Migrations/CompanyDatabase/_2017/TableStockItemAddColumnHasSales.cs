/*
 * Adds HasSales to StockItem when absent and marks every existing stock item with 1. Then it adds
 * Quantity to StockItemToStockItemChild, a step that runs regardless of the HasSales check.
 */
using Velsara.Common.Migration;
using System;
using System.Linq;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017072701)]
    public class TableStockItemAddColumnHasSales : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("StockItem");
            if (!ct.Contains("HasSales"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN HasSales integer;");

                Connection.Execute("UPDATE StockItem SET HasSales = 1;");
            }

            Connection.Execute("ALTER TABLE StockItemToStockItemChild ADD COLUMN Quantity float;");
        }
    }
}
