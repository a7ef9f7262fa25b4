/*
 * Creates a named index on StockItemSellingPrice.StockItemId, so queries that filter selling
 * prices by stock item can use it.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017082100)]
    public class AddStockItemSellingPriceIndex : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.CreateIndex("StockItemSellingPrice_StockItemId_Index", "StockItemSellingPrice", "StockItemId");
        }
    }
}
