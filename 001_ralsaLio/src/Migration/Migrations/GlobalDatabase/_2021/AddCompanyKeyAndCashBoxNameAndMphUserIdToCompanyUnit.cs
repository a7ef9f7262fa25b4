/*
 * Adds three nullable varchar columns to the global CompanyUnit table: CompanyKey and MphUserId
 * sized 36, CashBoxName sized 6. Each uses AddColumn with no existence check.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.GlobalDatabase._2021
{
    [DatabaseMigration(2021022200)]
    public class AddCompanyKeyAndCashBoxNameAndMphUserIdToCompanyUnit : GlobalDatabaseMigrationBase
    {
        private const string CompanyUnitTable = "CompanyUnit";

        public override void Up()
        {
            AddColumn(CompanyUnitTable, "CompanyKey", "varchar(36) NULL");
            AddColumn(CompanyUnitTable, "CashBoxName", "varchar(6) NULL");
            AddColumn(CompanyUnitTable, "MphUserId", "varchar(36) NULL");
        }
    }
}
