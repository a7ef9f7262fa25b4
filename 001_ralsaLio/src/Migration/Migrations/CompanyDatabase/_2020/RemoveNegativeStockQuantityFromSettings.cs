/*
 * Drops AllowNegativeStockQuantity and AllowNegativeStockQuantityUser from Settings in a single
 * DropColumns call.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Removes negative stock quantity from Settings table
    /// </summary>
    [DatabaseMigration(2020111000)]
    public class RemoveNegativeStockQuantityFromSettings : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // An AllowNegativeStockQuantity flag also exists on WarehouseDivision, added by
            // AddAllowNegativeStockQuantityToWarehouseDivision.
            DropColumns(
                "Settings",
                "AllowNegativeStockQuantity",
                "AllowNegativeStockQuantityUser");
        }
    }
}
