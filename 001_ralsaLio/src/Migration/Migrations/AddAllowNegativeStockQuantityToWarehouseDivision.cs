/*
 * Migration that adds WarehouseDivision.AllowNegativeStockQuantity as a non-null integer
 * defaulting to 0, so existing rows read as 0; nothing happens if the column already exists.
 */
using ralsaLio.Model;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_10_21_00)]
    public class AddAllowNegativeStockQuantityToWarehouseDivision : DatabaseMigrationBase
    {
        public override void Up()
        {
            AddColumnIfNotExists(nameof(WarehouseDivision), nameof(WarehouseDivision.AllowNegativeStockQuantity),
                "integer NOT NULL DEFAULT 0");
        }
    }
}
