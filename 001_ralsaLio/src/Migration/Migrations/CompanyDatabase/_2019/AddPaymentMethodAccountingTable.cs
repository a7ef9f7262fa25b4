/*
 * Creates the PaymentMethodAccounting table, which pairs a PaymentMethodId with a BankAccountId;
 * both are required 36-character ids.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add PaymentMethodAccounting table
    /// </summary>
    [DatabaseMigration(2019042601)]
    public class AddPaymentMethodAccountingTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // This runs without an existence check, so the table must not exist yet.
            var commandText = @"CREATE TABLE ""PaymentMethodAccounting"" (""CompanyId"" varchar(36), ""PhId"" integer, ""IsDeleted"" integer, ""PaymentMethodId"" varchar(36) not null, ""BankAccountId"" varchar(36) not null, ""Id"" varchar(36) primary key not null);";
            Connection.Execute(commandText);
        }
    }
}
