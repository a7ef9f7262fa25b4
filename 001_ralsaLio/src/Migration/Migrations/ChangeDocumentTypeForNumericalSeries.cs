/*
 * Rewrites the DocumentType of NumericalSeries rows from 0 to 106.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019121900)]
    public class ChangeDocumentTypeForNumericalSeries : DatabaseMigrationBase
    {
        private const string NumericalSeriesTable = "NumericalSeries";
        private const string DocumentTypeColumnName = "DocumentType";
        private const int OldSaleVoucherTypeValue = 0;
        private const int NewSaleVoucherTypeValue = 106;

        public override void Up()
        {
            // Every row holding 0 becomes 106, and rows with any other type are left alone.
            // Running it again changes nothing unless new rows with 0 have appeared since.
            Connection.Execute($"UPDATE {NumericalSeriesTable}" +
                               $" SET {DocumentTypeColumnName} = {NewSaleVoucherTypeValue}" +
                               $" WHERE {DocumentTypeColumnName} = {OldSaleVoucherTypeValue}");
        }
    }
}
