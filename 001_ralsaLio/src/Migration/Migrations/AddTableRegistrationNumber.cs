/*
 * Migration that creates the RegistrationNumber table with CompanyId, PhId, IsDeleted,
 * StockItemId, Name, three float quantities and ExpirationDate, keyed by a text Id.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_10_22_00)]
    class AddTableRegistrationNumber : DatabaseMigrationBase
    {
        public override void Up()
        {
            // Every column except Id is nullable, so rows may be stored without quantities, a
            // stock item or an expiration date.
            Connection.Execute(@"CREATE TABLE ""RegistrationNumber"" (
                    ""CompanyId"" varchar(36),
                    ""PhId"" integer,
                    ""IsDeleted"" integer,
                    ""StockItemId"" varchar(36),
                    ""Name"" varchar,
                    ""Quantity"" float,
                    ""ReclamationQuantity"" float,
                    ""ServicedQuantity"" float,
                    ""ExpirationDate"" datetime,
                    ""Id"" varchar(36) primary key not null);");
        }
    }
}
