/*
 * Migration that adds Settings.IsIssuedEmailPrinted as a non-null integer; the default 0 fills the
 * column for rows already in the table.
 */
using ralsaLio.Model;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_10_29_00)]
    public class AddIsIssuedEmailPrintedToSettings : DatabaseMigrationBase
    {
        public override void Up()
        {
            AddColumn(nameof(Settings), nameof(Settings.IsIssuedEmailPrinted), "integer NOT NULL DEFAULT 0");
        }
    }
}
