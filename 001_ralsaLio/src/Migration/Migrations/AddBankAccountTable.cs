/*
 * Creates the BankAccount table with a varchar(36) Id primary key; ShortName, AccountNumber and
 * BankCode are NOT NULL, while PaymentTerminal is an unbounded varchar and CancelledDate a
 * datetime column.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019042600)]
    public class AddBankAccountTable : DatabaseMigrationBase
    {
        public override void Up()
        {
            var createStatement = "CREATE TABLE \"BankAccount\" (\"CompanyId\" varchar(36), \"PhId\" integer, \"IsDeleted\" integer, \"ShortName\" varchar(4) not null, \"Name\" varchar(100), \"AccountNumber\" varchar(34) not null, \"BankCode\" varchar(11) not null, \"Iban\" varchar(34), \"Swift\" varchar(30), \"PaymentTerminal\" varchar, \"CancelledDate\" datetime, \"Id\" varchar(36) primary key not null);";
            Connection.Execute(createStatement);
        }
    }
}
