/*
 * Removes the GlobalSettings table from the company database through DropTableIfExists.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2021
{
    [DatabaseMigration(2021021000)]
    public class DropGlobalSettingsTable : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.DropTableIfExists("GlobalSettings");
        }
    }
}
