/*
 * Adds a non-null SaleVoucherType column to Document.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019122700)]
    public class TableDocumentAddColumnSaleVoucherType : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";
        private const string SaleVoucherTypeColumn = "SaleVoucherType";
        private const int SaleVoucherEnumValue = 1;

        public override void Up()
        {
            // Existing documents take SaleVoucherEnumValue, so every current row reads 1 after
            // this runs.
            Connection.Execute($"ALTER TABLE {DocumentTable}" +
                               $" ADD COLUMN {SaleVoucherTypeColumn} int NOT NULL DEFAULT {SaleVoucherEnumValue};");
        }
    }
}
