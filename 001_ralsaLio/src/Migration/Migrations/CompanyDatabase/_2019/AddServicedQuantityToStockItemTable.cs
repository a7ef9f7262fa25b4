/*
 * Adds a ServicedQuantity float column to StockItem. It is NOT NULL, so through the DEFAULT every
 * existing stock item starts at 0.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_10_24_00)]
    public class AddServicedQuantityToStockItemTable : CompanyDatabaseMigrationBase
    {
        private const string StockItemTable = "StockItem";

        private const string ServicedQuantityColumn = "ServicedQuantity";

        public override void Up()
        {
            Connection.Execute("ALTER TABLE StockItem ADD COLUMN ServicedQuantity float NOT NULL DEFAULT 0;");
        }
    }
}
