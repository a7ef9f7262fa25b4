/*
 * Adds a NOT NULL integer EetItemType column with default 0 to each of the three item tables, one
 * ALTER TABLE per table, so existing rows read 0.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020021900)]
    class AddColumnEetItemType : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            var tableNames = new[] {
                "StockItem",
                "DocumentItem",
                "DelayedDocumentItem"
            };

            foreach (var tableName in tableNames)
            {
                Connection.Execute($"ALTER TABLE {tableName} ADD COLUMN EetItemType int NOT NULL DEFAULT 0;");
            }
        }
    }
}
