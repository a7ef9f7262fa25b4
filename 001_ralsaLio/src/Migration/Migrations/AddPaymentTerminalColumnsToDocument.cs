/*
 * Adds payment terminal fields to Document: PaymentTerminalStatus is NOT NULL with default 0,
 * which existing rows take, while VariableSymbol varchar(20) and PaymentNote varchar(255) stay
 * nullable.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019051500)]
    public class AddPaymentTerminalColumnsToDocument : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Document ADD COLUMN PaymentTerminalStatus integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE Document ADD COLUMN VariableSymbol varchar(20) NULL;");
            Connection.Execute($"ALTER TABLE Document ADD COLUMN PaymentNote varchar(255) NULL;");           
        }
    }
}
