/*
 * Adds two NOT NULL integer flags to Settings; SQLite needs a DEFAULT to add a NOT NULL column, so
 * existing rows get 1 for IsItemCodePrinted and 0 for IsItemNotePrinted.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019020500)]
    public class AddIsItemCodeAndNotePrintedColumns : DatabaseMigrationBase
    {
        private const string TableSettings = "Settings";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN IsItemCodePrinted integer NOT NULL DEFAULT 1;");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN IsItemNotePrinted integer NOT NULL DEFAULT 0;");
        }
    }
}
