/*
 * Renumbers NumericalSeries rows whose DocumentType equals OldSaleVoucherTypeValue to
 * NewSaleVoucherTypeValue. Rows with any other type are left untouched.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_12_19_00)]
    public class ChangeDocumentTypeForNumericalSeries : CompanyDatabaseMigrationBase
    {
        private const string NumericalSeriesTable = "NumericalSeries";

        private const string DocumentTypeColumnName = "DocumentType";

        private const int OldSaleVoucherTypeValue = 0;

        private const int NewSaleVoucherTypeValue = 106;

        public override void Up()
        {
            // The interpolated statement reads UPDATE NumericalSeries SET DocumentType = 106 WHERE
            // DocumentType = 0.
            Connection.Execute($"UPDATE {NumericalSeriesTable}" +
                               $" SET {DocumentTypeColumnName} = {NewSaleVoucherTypeValue}" +
                               $" WHERE {DocumentTypeColumnName} = {OldSaleVoucherTypeValue}");
        }
    }
}
