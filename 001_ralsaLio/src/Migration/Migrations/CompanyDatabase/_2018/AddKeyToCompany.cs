/*
 * Adds a nullable Key column, varchar(36), to the Company table; existing companies start with
 * NULL.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018120700)]
    public class AddKeyToCompany : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            this.Connection.Execute("ALTER TABLE Company ADD COLUMN Key varchar(36) NULL;");
        }
    }
}
