/*
 * Adds a nullable AdditionalText varchar(90) column to each of the StockItem, DocumentItem and
 * DelayedDocumentItem tables, one ALTER TABLE per table, in array order.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019020400)]
    public class AddAdditionalTextColumns : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableNames = new string[] { "StockItem", "DocumentItem", "DelayedDocumentItem" };

            foreach (var tableName in tableNames)
            {
                Connection.Execute($"ALTER TABLE {tableName} ADD COLUMN AdditionalText varchar(90) NULL;");
            }
        }
    }
}
