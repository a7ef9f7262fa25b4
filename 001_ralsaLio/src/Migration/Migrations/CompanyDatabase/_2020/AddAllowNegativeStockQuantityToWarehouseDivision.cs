using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Adds AllowNegativeStockQuantity to WarehouseDivision table
    /// </summary>
    [DatabaseMigration(2020102100)]
    public class AddAllowNegativeStockQuantityToWarehouseDivision : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up() =>
            AddColumnIfNotExists(
                "WarehouseDivision",
                "AllowNegativeStockQuantity",
                "integer NOT NULL DEFAULT 0");
    }
}
