/*
 * Creates the BankAccount table in one statement; Id is a 36-character text primary key, and
 * ShortName, AccountNumber and BankCode are required.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add BankAccount table
    /// </summary>
    [DatabaseMigration(2019042600)]
    public class AddBankAccountTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // This runs directly rather than through CreateTableIfNotExists, so the BankAccount
            // table must not exist yet.
            var commandText = @"CREATE TABLE ""BankAccount"" (""CompanyId"" varchar(36), ""PhId"" integer, ""IsDeleted"" integer, ""ShortName"" varchar(4) not null, ""Name"" varchar(100), ""AccountNumber"" varchar(34) not null, ""BankCode"" varchar(11) not null, ""Iban"" varchar(34), ""Swift"" varchar(30), ""PaymentTerminal"" varchar, ""CancelledDate"" datetime, ""Id"" varchar(36) primary key not null);";
            Connection.Execute(commandText);
        }
    }
}
