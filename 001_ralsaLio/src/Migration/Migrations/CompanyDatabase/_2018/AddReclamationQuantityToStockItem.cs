/*
 * Adds a ReclamationQuantity float column to StockItem, NOT NULL with default 0, so existing stock
 * items start at zero.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018073100)]
    public class AddReclamationQuantityToStockItem : CompanyDatabaseMigrationBase
    {
        private const string StockItemTable = "StockItem";

        private const string ReclamationQuantityColumn = "ReclamationQuantity";

        public override void Up()
        {
            Connection.Execute("ALTER TABLE StockItem ADD COLUMN ReclamationQuantity float NOT NULL DEFAULT 0;");
        }
    }
}
