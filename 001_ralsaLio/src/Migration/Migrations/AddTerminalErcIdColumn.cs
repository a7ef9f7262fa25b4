/*
 * Adds a nullable varchar(8) TerminalErcId column to Settings, NULL for existing rows.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019040800)]
    public class AddTerminalErcIdColumn : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN TerminalErcId varchar(8) NULL;");
        }
    }
}
