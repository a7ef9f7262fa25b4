/*
 * Changes the TicketValue column of PaymentMethod and Document from integer to float by rebuilding
 * each table. Each table is copied into a temporary table, dropped, recreated from the edited
 * definition, and then copied back.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019071200)]
    public class TicketValueToDecimal : DatabaseMigrationBase
    {
        private const string PaymentMethodTable = "PaymentMethod";
        private const string DocumentTable = "Document";

        private const string TicketValueColumn = "TicketValue";

        public override void Up()
        {
            ConvertTicketValueColumnInPaymentMethodTable();
            ConvertTicketValueColumnInDocumentTable();
        }

        private void ConvertTicketValueColumnInTable(string tableName)
        {
            var tempTableName = tableName + "_tmp";

            string createTableScript = Connection.GetCreateTableScript(tableName);

            string tempCreateTableScript = createTableScript
                .Replace("CREATE TABLE", "CREATE TEMP TABLE")
                .Replace(tableName, tempTableName);

            // Only the exact text "TicketValue" integer, with the quotes, is rewritten; any other
            // spelling leaves the definition unchanged, and the table is rebuilt as it was.
            string createNewTableScript = createTableScript
                .Replace($"\"{TicketValueColumn}\" integer", $"\"{TicketValueColumn}\" float");

            Connection.Execute(tempCreateTableScript);
            // SELECT * copies by position, which works because both tables share one column order.
            Connection.Execute($"INSERT INTO {tempTableName} SELECT * FROM {tableName};");

            // The drop must come before the recreate because the new definition uses the same
            // table name.
            Connection.DropTable(tableName);

            Connection.Execute(createNewTableScript);
            Connection.Execute($"INSERT INTO {tableName} SELECT * FROM {tempTableName};");

            Connection.DropTable(tempTableName);
        }

        private void ConvertTicketValueColumnInPaymentMethodTable()
        {
            ConvertTicketValueColumnInTable(PaymentMethodTable);
        }

        private void ConvertTicketValueColumnInDocumentTable()
        {
            ConvertTicketValueColumnInTable(DocumentTable);
        }
    }
}
