/*
 * Adds five nullable varchar columns to Settings for a shared printer reached over SMB: server,
 * share, domain, user and password; existing rows get NULL in each.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017041300)]
    internal class TableSettingsAddSharedPrinterColumns : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            // No existence check is made, so a second run fails on this first ALTER.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbServer varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbShare varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbDomain varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbUser varchar NULL;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterSmbPassword varchar NULL;");
        }
    }
}
