/*
 * Adds a NOT NULL DocumentType int column to NumericalSeriesMph with DEFAULT 106 from
 * DefaultDocumentType. Existing rows, and any later insert that omits the column, get 106.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_12_27_01)]
    public class TableNumericalSeriesMphAddColumnDocumentType : CompanyDatabaseMigrationBase
    {
        private const string NumericalSeriesMphTable = "NumericalSeriesMph";

        private const string DocumentTypeColumn = "DocumentType";

        private const int DefaultDocumentType = 106;

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE {NumericalSeriesMphTable} " +
                               $"ADD COLUMN {DocumentTypeColumn} int NOT NUll DEFAULT {DefaultDocumentType};");
        }
    }
}
