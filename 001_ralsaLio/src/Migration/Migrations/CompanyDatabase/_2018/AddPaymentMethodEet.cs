/*
 * Adds a nullable integer Eet column to PaymentMethod, so every existing payment method holds NULL
 * until a value is written.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_02_14_00)]
    public class AddPaymentMethodEet : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("ALTER TABLE PaymentMethod ADD COLUMN Eet integer NULL;");
        }
    }
}
