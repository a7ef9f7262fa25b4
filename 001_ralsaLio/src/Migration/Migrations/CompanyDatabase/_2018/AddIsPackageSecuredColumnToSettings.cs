/*
 * Adds an IsPackageSecured integer column to Settings, NOT NULL with default 0, so existing rows
 * read as 0.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018050900)]
    public class AddIsPackageSecuredColumnToSettings : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsPackageSecured integer NOT NULL DEFAULT 0;");
        }
    }
}
