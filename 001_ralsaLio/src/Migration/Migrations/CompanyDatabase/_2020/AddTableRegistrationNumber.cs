/*
 * Creates the RegistrationNumber table, keyed by a text Id and tied to a stock item through
 * StockItemId, with float columns for quantity, reclamation and serviced quantity and an
 * expiration date.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Adds RegistrationNumber table
    /// </summary>
    [DatabaseMigration(2020102200)]
    internal class AddTableRegistrationNumber : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // CompanyId is created here and then removed by
            // DeleteCompanyIdFromAllCompanyDependentTables, which lists this table.
            var commandText =
                @"CREATE TABLE ""RegistrationNumber"" (
                    ""CompanyId"" varchar(36),
                    ""PhId"" integer,
                    ""IsDeleted"" integer,
                    ""StockItemId"" varchar(36),
                    ""Name"" varchar,
                    ""Quantity"" float,
                    ""ReclamationQuantity"" float,
                    ""ServicedQuantity"" float,
                    ""ExpirationDate"" datetime,
                    ""Id"" varchar(36) primary key not null);";

            Connection.Execute(commandText);
        }
    }
}
