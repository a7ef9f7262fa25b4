/*
 * Adds six nullable float EET price columns to Document, one helper call per name.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020022800)]
    internal class TableDocumentAddEetPriceColumns : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            var columnNames = new[] 
            { 
                "EetIntendedSubsequentDrawingOrSettlementPaymentsPrice",
                "EetSubsequentDrawingOrSettlementPaymentsPrice",
                "EetUsedGoodsBasicVatRatePrice",
                "EetUsedGoodsFirstReducedVatRatePrice",
                "EetUsedGoodsSecondReducedVatRatePrice",
                "EetExemptPrice" 
            };
            foreach (var columnName in columnNames)
            {
                // This goes through AddColumnIfNotExists instead of a raw ALTER, so a name that
                // already exists is left to the helper. Newly added columns start as NULL in every
                // row.
                AddColumnIfNotExists(DocumentTable, columnName, $"float NULL");
            }
        }
    }
}
