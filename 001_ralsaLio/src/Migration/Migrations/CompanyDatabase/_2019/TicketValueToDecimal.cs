/*
 * Changes the TicketValue column from integer to float, first in PaymentMethod and then in
 * Document. For each table, a shared helper copies every row into a temporary table built from the
 * table's own CREATE TABLE script. It then drops the table, recreates it from that script with the
 * column type swapped, copies the rows back and drops the temporary table.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Convert TicketVaue column to decimal
    /// </summary>
    [DatabaseMigration(2019071200)]
    public class TicketValueToDecimal : CompanyDatabaseMigrationBase
    {
        private const string PaymentMethodTable = "PaymentMethod";
        private const string DocumentTable = "Document";
        private const string TicketValueColumn = "TicketValue";

        /// <inheritdoc />
        public override void Up()
        {
            ConvertTicketValueColumnInPaymentMethodTable();
            ConvertTicketValueColumnInDocumentTable();
        }

        private void ConvertTicketValueColumnInTable(string tableName)
        {
            var tempTableName = $"{tableName}_tmp";

            var createTableScript = Connection.GetCreateTableScript(tableName);

            // The TEMP copy is made from the same script under the _tmp name, so it has the same
            // columns in the same order.
            var createTempTableScript = createTableScript.Replace("CREATE TABLE", "CREATE TEMP TABLE")
                .Replace(tableName, tempTableName);

            // Only the exact text "TicketValue" integer is replaced; if the script spells the type
            // another way, the table is recreated unchanged.
            var modifiedCreateTableScript = createTableScript
                .Replace($"\"{TicketValueColumn}\" integer", $"\"{TicketValueColumn}\" float");

            Connection.Execute(createTempTableScript);
            // SELECT * works in both directions because the temporary and rebuilt tables come from
            // the same script and share their column order.
            Connection.Execute($"INSERT INTO {tempTableName} SELECT * FROM {tableName};");

            // The original table must be dropped before the modified script can reuse its name.
            Connection.DropTable(tableName);

            Connection.Execute(modifiedCreateTableScript);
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
