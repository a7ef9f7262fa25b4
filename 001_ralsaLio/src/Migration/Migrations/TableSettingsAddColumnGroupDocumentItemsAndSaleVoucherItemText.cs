/*
 * Adds three Settings columns, each only if the create script, read once at the start, does not
 * yet mention it. Defaults come from localized resources, with a null resource treated as an empty
 * string.
 */
using System;
using System.Linq;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017053000)]
    public class TableSettingsAddColumnGroupDocumentItemsAndSaleVoucherItemText : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableSchema = Connection.GetCreateTableScript("Settings");

            if (!tableSchema.Contains("SaleVoucherText"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN SaleVoucherText varchar(240);");

                var updateSql = "UPDATE Settings SET SaleVoucherText = ?";
                // Fills every existing row, since the new column starts as NULL.
                Connection.Execute(updateSql, Resources.Strings.SaleVoucherDefaultText ?? string.Empty);
            }

            if (!tableSchema.Contains("SaleVoucherItemText"))
            {
                // The resource text is spliced into the SQL as a literal, so each single quote is
                // doubled; for example O'x becomes 'O''x'. SQLite requires a default when adding a
                // NOT NULL column.
                Connection.Execute($"ALTER TABLE Settings ADD COLUMN SaleVoucherItemText varchar(90) NOT NULL DEFAULT '{(Resources.Strings.Item ?? string.Empty).Replace("'", "''")}';");
            }

            if (!tableSchema.Contains("IsDocumentItemsGrouped"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN IsDocumentItemsGrouped integer NOT NULL DEFAULT 0;");
            }
        }
    }
}
