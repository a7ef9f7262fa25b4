/*
 * Adds an integer TimeoutAfterPrint column to Settings and sets it to 1 on all existing rows; an
 * early return skips both steps when the create script already contains the name.
 */
using Velsara.Common.Migration;
using System;
using System.Linq;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017042000)]
    public class TableSettingsAddColumnTimeoutAfterPrint : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableSchema = Connection.GetCreateTableScript("Settings");

            if (tableSchema.Contains("TimeoutAfterPrint"))
            {
                return;
            }

            Connection.Execute("ALTER TABLE Settings ADD COLUMN TimeoutAfterPrint integer;");

            // Without this update the new column would be NULL on existing rows.
            var updateSql = "UPDATE Settings SET TimeoutAfterPrint = 1";
            Connection.Execute(updateSql);
        }
    }
}
