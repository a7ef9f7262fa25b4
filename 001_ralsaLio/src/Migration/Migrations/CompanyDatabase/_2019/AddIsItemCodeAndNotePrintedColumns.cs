/*
 * Adds the IsItemCodePrinted and IsItemNotePrinted flags to Settings.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add column IsItemCodePrinted and IsItemNotePrinted into Settings
    /// </summary>
    [DatabaseMigration(2019020500)]
    public class AddIsItemCodeAndNotePrintedColumns : CompanyDatabaseMigrationBase
    {
        private const string TableSettings = "Settings";

        /// <inheritdoc />
        public override void Up()
        {
            // Existing rows get item codes printed (1) but item notes not printed (0); the
            // defaults are what allow NOT NULL columns to be added to a filled table.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsItemCodePrinted integer NOT NULL DEFAULT 1;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsItemNotePrinted integer NOT NULL DEFAULT 0;");
        }
    }
}
