/*
 * Adds the integer columns HasSerialNumber and HasBatch to StockItem, each checked separately
 * against the create script. Each newly added column is set to 0 on all existing rows, so none is
 * left null.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017060600)]
    public class TableStockItemAddColumnsHasBatchAndSerialNumber : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("StockItem");
            if (!ct.Contains("HasSerialNumber"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN HasSerialNumber integer;");
  
				Connection.Execute("UPDATE StockItem SET HasSerialNumber = 0");
            }
            if (!ct.Contains("HasBatch"))
            {
                Connection.Execute("ALTER TABLE StockItem ADD COLUMN HasBatch integer;");

                Connection.Execute("UPDATE StockItem SET HasBatch = 0");
            }
        }
    }
}
