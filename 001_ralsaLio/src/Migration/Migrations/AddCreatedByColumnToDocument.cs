/*
 * Adds a nullable varchar(36) CreatedBy column to Document; existing documents get NULL for it.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019021300)]
    public class AddCreatedByColumnToDocument : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Document ADD COLUMN CreatedBy varchar(36) NULL;");
        }
    }
}
