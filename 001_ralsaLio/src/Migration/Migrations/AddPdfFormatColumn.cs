/*
 * Adds a NOT NULL integer PdfFormat column to Settings; the default of 0 fills existing rows.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019020700)]
    public class AddPdfFormatColumn : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN PdfFormat integer NOT NULL DEFAULT 0;");
        }
    }
}
