/*
 * Adds a nullable Note column, varchar(240), to Document unless an earlier run already added it.
 */
using SQLite;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017011900)]
    public class TableDocumentAddColumnNote : CompanyDatabaseMigrationBase
    {
        private const string TableName = "Document";
        private const string ColumnName = "Note";

        public override void Up()
        {
            // FindIndex gives -1 only when no column in the table info has that name, so any other
            // value means the column exists.
            var index = this.Connection.GetTableInfo(TableName).FindIndex((SQLiteConnection.ColumnInfo i) => i.Name == ColumnName);
            if (index != -1)
            {
                return;
            }

            this.Connection.Execute("ALTER TABLE Document ADD COLUMN Note varchar(240) NULL;");
        }
    }
}
