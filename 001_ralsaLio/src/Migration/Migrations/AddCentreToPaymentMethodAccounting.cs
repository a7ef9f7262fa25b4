/*
 * Adds a nullable integer Centre column to PaymentMethodAccounting; rows already in the table read
 * NULL for it.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019050300)]
    public class AddCentreToPaymentMethodAccounting : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE PaymentMethodAccounting ADD COLUMN Centre integer NULL;");
        }
    }
}
