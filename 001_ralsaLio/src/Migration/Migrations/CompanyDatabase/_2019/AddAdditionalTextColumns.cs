/*
 * Adds a nullable AdditionalText varchar(90) column to three item tables by running one ALTER
 * TABLE statement per name in a fixed list.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add AdditionalText column to StockItem, DocumentItem and DelayedDocumentItem tables
    /// </summary>
    [DatabaseMigration(2019020400)]
    public class AddAdditionalTextColumns : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            var tableList = new[] { "StockItem", "DocumentItem", "DelayedDocumentItem" };

            foreach (var table in tableList)
            {
                // Each table name is concatenated into the SQL, so list entries must be literal
                // table names; existing rows get NULL in the new column.
                Connection.Execute("ALTER TABLE " + table + " ADD COLUMN AdditionalText varchar(90) NULL;");
            }
        }
    }
}
