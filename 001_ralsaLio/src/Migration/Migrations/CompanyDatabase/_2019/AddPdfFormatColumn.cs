/*
 * Adds an integer PdfFormat column to Settings.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add column PdfFormat into Settings
    /// </summary>
    [DatabaseMigration(2019020700)]
    public class AddPdfFormatColumn : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // DEFAULT 0 gives each existing Settings row a value, which NOT NULL requires.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN PdfFormat integer NOT NULL DEFAULT 0;");
        }
    }
}
