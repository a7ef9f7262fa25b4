/*
 * Adds five nullable varchar columns to the Settings table, for the selected printer's SMB server,
 * share, domain, user and password; existing rows hold NULL in each, since no default is given.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017041300)]
    class TableSettingsAddSharedPrinterColumns : DatabaseMigrationBase
    {
        public override void Up()
        {
            // SQLite's ALTER TABLE adds one column per statement, hence five separate calls.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbServer varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbShare varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbDomain varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbUser varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbPassword varchar NULL;");
        }
    }
}
