/*
 * Adds a nullable varchar(36) Key column to Company; existing companies read NULL there.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2018120700)]
    public class AddKeyToCompany : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Company ADD COLUMN Key varchar(36) NULL;");
        }
    }
}
