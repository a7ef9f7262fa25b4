/*
 * Adds an integer EetStatus column to DelayedDocument. The column is NOT NULL, so it needs its
 * DEFAULT, and every existing delayed document gets -1.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_02_22_00)]
    public class AddEetStatusToDelayedDocument : CompanyDatabaseMigrationBase
    {
        private const string DelayedDocumentTable = "DelayedDocument";

        private const string EetStatusColumn = "EetStatus";

        public override void Up()
        {
            Connection.Execute("ALTER TABLE DelayedDocument ADD COLUMN EetStatus integer NOT NULL DEFAULT -1;");
        }
    }
}
