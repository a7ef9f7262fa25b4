using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Adds isWeightEanUsed settings and isWeightEan stock columns.
    /// If any stock items have isWeightEan set to true then sets isWeightEanUsed to true as well.
    /// </summary>
    [DatabaseMigration(2020061700)]
    public class AddWeightEanColumns : CompanyDatabaseMigrationBase
    {
        private const string SettingsTableName = "Settings";
        private const string IsWeightEanUsedColumnName = "IsWeightEanUsed";
        private const string IsWeightEanColumnName = "IsWeightEan";
        private const string StockItemTableName = "StockItem";

        /// <inheritdoc />
        public override void Up()
        {
            // Matches barcodes whose text "xH" starts at the seventh character; INSTR is 1-based
            // and returns only the first occurrence.
            var whereScaleEan = "WHERE INSTR(EAN, 'xH') = 7";

            AddColumn(SettingsTableName, IsWeightEanUsedColumnName, "integer NOT NULL DEFAULT 0");
            AddColumn(StockItemTableName, IsWeightEanColumnName, "integer NOT NULL DEFAULT 0");
            // The subquery yields 1 when at least one matching row exists and NULL otherwise,
            // which IFNULL turns into 0.
            Connection.Execute(
                $"UPDATE Settings SET IsWeightEanUsed = IFNULL((SELECT 1 FROM StockItem {whereScaleEan}),0)");
            Connection.Execute($"UPDATE StockItem SET IsWeightEan = 1 {whereScaleEan}");
        }
    }
}
