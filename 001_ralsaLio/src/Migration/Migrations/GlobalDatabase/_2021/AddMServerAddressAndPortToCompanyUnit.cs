/*
 * Adds MServerAddress as varchar and MServerPort as integer to CompanyUnit, each only when it is
 * absent, so a rerun leaves an existing column alone.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.GlobalDatabase._2021
{
    [DatabaseMigration(2021030501)]
    public class AddMServerAddressAndPortToCompanyUnit : GlobalDatabaseMigrationBase
    {
        private const string CompanyUnitTable = "CompanyUnit";

        public override void Up()
        {
            AddColumnIfNotExists(CompanyUnitTable, "MServerAddress", "varchar");
            AddColumnIfNotExists(CompanyUnitTable, "MServerPort", "integer");
        }
    }
}
