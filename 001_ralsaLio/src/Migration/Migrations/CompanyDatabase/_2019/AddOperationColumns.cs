/*
 * Adds a nullable integer Operation column to the Company, Document, DocumentItem and
 * DelayedDocument tables, with one ALTER TABLE statement per table.
 */
using Velsara.Common.Migration;


namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add Operation column to Company, Document, DocumentItem and DelayedDocument tables
    /// </summary>
    [DatabaseMigration(2019020100)]
    public class AddOperationColumns : CompanyDatabaseMigrationBase
    {
        private const string OperationColumn = "Operation";

        /// <inheritdoc />
        public override void Up()
        {
            // No default is given, so existing rows in all four tables get NULL.
            Connection.Execute("ALTER TABLE Company ADD COLUMN Operation integer NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN Operation integer NULL;");
            Connection.Execute("ALTER TABLE DocumentItem ADD COLUMN Operation integer NULL;");
            Connection.Execute("ALTER TABLE DelayedDocument ADD COLUMN Operation integer NULL;");
        }
    }
}
