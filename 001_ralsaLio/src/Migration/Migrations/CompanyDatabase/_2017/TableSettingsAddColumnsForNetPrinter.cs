/*
 * Adds two Settings columns for a network printer: a nullable address of up to 15 characters, and
 * a TCP port that existing rows receive as 9100.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017021000)]
    class TableSettingsAddColumnsForNetPrinter : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterIp varchar(15) NULL;");
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN SelectedPrinterTcpPort integer NOT NULL DEFAULT 9100;");
        }
    }
}
