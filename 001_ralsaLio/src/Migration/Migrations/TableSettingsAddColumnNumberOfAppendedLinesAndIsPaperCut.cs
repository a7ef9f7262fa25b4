/*
 * Adds integer NumberOfAppendedLines and IsPaperCut columns to Settings and sets
 * NumberOfAppendedLines to 2 in every existing row; it does nothing if the table's create script
 * already contains NumberOfAppendedLines.
 */
using System.Linq;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2016120600)]
    public class TableSettingsAddColumnNumberOfAppendedLinesAndIsPaperCut : DatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Settings").Contains("NumberOfAppendedLines"))
            {
                return;
            }

            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN NumberOfAppendedLines integer;");
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN IsPaperCut integer;");
            this.Connection.Execute("UPDATE Settings SET NumberOfAppendedLines = 2;");
        }
    }
}
