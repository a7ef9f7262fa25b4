/*
 * Adds a nullable integer Centre column to DocumentItem, so existing rows get NULL there.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019013100)]
    public class AddCentreToDocumentItem : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE DocumentItem ADD COLUMN Centre integer NULL;");
        }
    }
}
