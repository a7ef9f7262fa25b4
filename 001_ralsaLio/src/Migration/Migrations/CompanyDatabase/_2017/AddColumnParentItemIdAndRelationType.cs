/*
 * Adds ParentItemId (36-character text, null on existing rows) and RelationType (integer) to both
 * DocumentItem and DelayedDocumentItem, so both tables gain the same two columns.
 */
namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    using Velsara.Common.Migration;

    [DatabaseMigration(2017072700)]
    public class AddColumnParentItemIdAndRelationType : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("ALTER TABLE DocumentItem ADD COLUMN ParentItemId varchar(36)");

            // NOT NULL with DEFAULT 0 fills existing rows with 0, so the constraint holds as the
            // column is added.
            Connection.Execute("ALTER TABLE DocumentItem ADD COLUMN RelationType integer NOT NULL DEFAULT 0");

            Connection.Execute("ALTER TABLE DelayedDocumentItem ADD COLUMN ParentItemId varchar(36)");

            Connection.Execute("ALTER TABLE DelayedDocumentItem ADD COLUMN RelationType integer NOT NULL DEFAULT 0");
        }
    }
}
