/*
 * Drops the StockItemSellingPrice_StockItemId_Index index through the connection's DropIndex and
 * does nothing else.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020040200)]
    public class RemoveStockItemSellingPriceIndex_2020040200 : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.DropIndex("StockItemSellingPrice_StockItemId_Index");
        }
    }
}
