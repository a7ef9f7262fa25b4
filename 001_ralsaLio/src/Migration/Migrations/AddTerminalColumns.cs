/*
 * Adds terminal settings to Settings: IsTerminalUsed and TerminalPaymentConfirmation default to 0,
 * TerminalPort defaults to 33333, and TerminalIp is a nullable varchar(15); existing rows take
 * these values.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019040200)]
    public class AddTerminalColumns : DatabaseMigrationBase
    {
        private const string TableSettings = "Settings";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN IsTerminalUsed integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN TerminalIp varchar(15) NULL;");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN TerminalPort integer NOT NULL DEFAULT 33333;");
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN TerminalPaymentConfirmation integer NOT NULL DEFAULT 0;");
        }
    }
}
