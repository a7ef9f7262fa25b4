/*
 * Adds a nullable integer Centre column to PaymentMethodAccounting with one ALTER TABLE statement.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add Centre column to PaymentMethodAccounting
    /// </summary>
    [DatabaseMigration(2019050300)]
    public class AddCentreToPaymentMethodAccounting : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // No default is given, so existing rows get NULL.
            Connection.Execute("ALTER TABLE PaymentMethodAccounting ADD COLUMN Centre integer NULL;");
        }
    }
}
