/*
 * Adds three nullable columns to Document: a float PaymentExchangeRateAmount, an integer
 * TicketValue and a varchar(4) BankAccountPhIds, each left NULL on existing documents.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019052200)]
    public class AddPaymentColumnsToDocument : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Document ADD COLUMN PaymentExchangeRateAmount float NULL;");
            Connection.Execute($"ALTER TABLE Document ADD COLUMN TicketValue integer NULL;");
            Connection.Execute($"ALTER TABLE Document ADD COLUMN BankAccountPhIds varchar(4) NULL;");
        }
    }
}
