/*
 * Adds a nullable integer Operation column to the Company, Document, DocumentItem and
 * DelayedDocument tables, one statement each; existing rows in all four read NULL until written.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019020100)]
    public class AddOperationColumns : DatabaseMigrationBase
    {
        private const string OperationColumn = "Operation";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Company ADD COLUMN Operation integer NULL;");
            Connection.Execute($"ALTER TABLE Document ADD COLUMN Operation integer NULL;");
            Connection.Execute($"ALTER TABLE DocumentItem ADD COLUMN Operation integer NULL;");
            Connection.Execute($"ALTER TABLE DelayedDocument ADD COLUMN Operation integer NULL;");
        }
    }
}
