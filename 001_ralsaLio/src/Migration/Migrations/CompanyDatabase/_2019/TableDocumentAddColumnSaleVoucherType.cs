/*
 * Adds a SaleVoucherType int column to Document. Because it is NOT NULL, it takes DEFAULT 1 from
 * SaleVoucherEnumValue, so every existing document gets 1.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_12_27_00)]
    public class TableDocumentAddColumnSaleVoucherType : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        private const string SaleVoucherTypeColumn = "SaleVoucherType";

        private const int SaleVoucherEnumValue = 1;

        public override void Up()
        {
            // The interpolated statement reads ALTER TABLE Document ADD COLUMN SaleVoucherType int
            // NOT NULL DEFAULT 1;.
            Connection.Execute($"ALTER TABLE {DocumentTable} " +
                               $"ADD COLUMN {SaleVoucherTypeColumn} int NOT NULL " +
                               $"DEFAULT {SaleVoucherEnumValue};");
        }
    }
}
