/*
 * Adds a non-null DocumentType column to NumericalSeriesMph.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019122701)]
    public class TableNumericalSeriesMphAddColumnDocumentType : DatabaseMigrationBase
    {
        private const string NumericalSeriesMphTable = "NumericalSeriesMph";
        private const string DocumentTypeColumn = "DocumentType";
        private const int DefaultDocumentType = 106;
        
        public override void Up()
        {
            // Existing rows get 106, the same value ChangeDocumentTypeForNumericalSeries writes
            // into NumericalSeries in place of 0.
            Connection.Execute($"ALTER TABLE {NumericalSeriesMphTable}" +
                               $" ADD COLUMN {DocumentTypeColumn} int NOT NUll DEFAULT {DefaultDocumentType};");
        }
    }
}
