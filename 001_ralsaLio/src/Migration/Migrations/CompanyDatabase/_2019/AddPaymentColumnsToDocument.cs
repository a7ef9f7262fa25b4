/*
 * Adds three nullable payment columns to Document: PaymentExchangeRateAmount as float, TicketValue
 * as integer and BankAccountPhIds as varchar(4).
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add PaymentExchangeRateAmount, TicketValue and BnakAccountIds into Document
    /// </summary>
    [DatabaseMigration(2019052200)]
    public class AddPaymentColumnsToDocument : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        /// <inheritdoc />
        public override void Up()
        {
            Connection.Execute("ALTER TABLE Document ADD COLUMN PaymentExchangeRateAmount float NULL;");
            // TicketValue starts out as an integer here; TicketValueToDecimal later rebuilds
            // Document to turn this column into a float.
            Connection.Execute("ALTER TABLE Document ADD COLUMN TicketValue integer NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN BankAccountPhIds varchar(4) NULL;");
        }
    }
}
