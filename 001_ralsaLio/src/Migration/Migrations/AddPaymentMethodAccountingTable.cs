/*
 * Creates the PaymentMethodAccounting table, whose rows carry a required PaymentMethodId and
 * BankAccountId, both varchar(36) like the Id primary key, beside CompanyId, PhId and IsDeleted.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019042601)]
    public class AddPaymentMethodAccountingTable : DatabaseMigrationBase
    {
        public override void Up()
        {
            var createStatement = "CREATE TABLE \"PaymentMethodAccounting\" (\"CompanyId\" varchar(36), \"PhId\" integer, \"IsDeleted\" integer, \"PaymentMethodId\" varchar(36) not null, \"BankAccountId\" varchar(36) not null, \"Id\" varchar(36) primary key not null);";
            Connection.Execute(createStatement);
        }
    }
}
