/*
 * Adds four payment terminal settings to Settings: a usage flag, an IP address, a port and a
 * payment confirmation flag.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add columns IsTerminalUsed, TerminalIp, TerminalPort and TerminalPaymentConfirmation into Settings
    /// </summary>
    [DatabaseMigration(2019040200)]
    public class AddTerminalColumns : CompanyDatabaseMigrationBase
    {
        private const string TableSettings = "Settings";

        /// <inheritdoc />
        public override void Up()
        {
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsTerminalUsed integer NOT NULL DEFAULT 0;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN TerminalIp varchar(15) NULL;");
            // Existing rows get port 33333.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN TerminalPort integer NOT NULL DEFAULT 33333;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN TerminalPaymentConfirmation integer NOT NULL DEFAULT 0;");
        }
    }
}
