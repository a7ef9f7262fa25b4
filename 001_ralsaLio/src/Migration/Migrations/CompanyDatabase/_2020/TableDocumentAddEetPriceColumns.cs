/*
 * Adds six nullable float price columns to Document, each only when it is missing, so a rerun over
 * a table that already has some of them adds just the rest.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020022800)]
    class TableDocumentAddEetPriceColumns : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            // Missing columns are appended in this order.
            var columnNames = new[] {
                "EetIntendedSubsequentDrawingOrSettlementPaymentsPrice",
                "EetSubsequentDrawingOrSettlementPaymentsPrice",
                "EetUsedGoodsBasicVatRatePrice",
                "EetUsedGoodsFirstReducedVatRatePrice",
                "EetUsedGoodsSecondReducedVatRatePrice",
                "EetExemptPrice",
            };

            foreach (var columnName in columnNames)
            {
                AddColumnIfNotExists(DocumentTable, columnName, "float NULL");
            }
        }
    }
}
