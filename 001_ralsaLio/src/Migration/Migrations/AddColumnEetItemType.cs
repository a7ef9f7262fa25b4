using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    /// <summary>
    /// All three tables get the column with 0 as the default for existing rows.
    /// </summary>
    [DatabaseMigration(2020021900)]
    internal class AddColumnEetItemType : DatabaseMigrationBase
    {
        public override void Up()
        {
            // Parameter values of table names to which column EetItemType will be added
            string[] tables = { "StockItem", "DocumentItem", "DelayedDocumentItem" };
            // Plain ALTER, so it fails if the column already exists in any of these tables.
            foreach (var table in tables)
            {
                Connection.Execute($"ALTER TABLE {table} ADD COLUMN EetItemType int NOT NULL DEFAULT 0;");
            }
        }
    }
}
