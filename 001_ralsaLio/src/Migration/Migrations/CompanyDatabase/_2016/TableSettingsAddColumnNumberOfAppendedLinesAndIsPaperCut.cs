/*
 * Adds NumberOfAppendedLines and IsPaperCut to Settings and sets NumberOfAppendedLines to 2 on
 * every existing row, or does nothing if the Settings create script already names that column.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2016
{
    [DatabaseMigration(2016120600)]
    public class TableSettingsAddColumnNumberOfAppendedLinesAndIsPaperCut : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("Settings");
            // Only NumberOfAppendedLines is checked, so when it exists IsPaperCut is not added
            // either.
            if (ct.Contains("NumberOfAppendedLines"))
            {
                return;
            }

            Connection.Execute("ALTER TABLE Settings ADD COLUMN NumberOfAppendedLines integer;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsPaperCut integer;");

            // IsPaperCut gets no value and stays null on existing rows.
            Connection.Execute("UPDATE Settings SET NumberOfAppendedLines = 2;");
        }
    }
}
