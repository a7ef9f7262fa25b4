/*
 * Removes the Country table from the company database when it is present.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2021
{
    [DatabaseMigration(2021020900)]
    public class DropCountryTable : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.DropTableIfExists("Country");
        }
    }
}
